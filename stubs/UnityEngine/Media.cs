// Stands in for the Unity engine: Texture2D (sizes read from PNG/JPEG bytes, a real PNG encoder), Sprite, and the
// components that draw or sound, which here have no device (AudioSource, AudioClip, Camera, Canvas, CanvasGroup,
// Animator).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    #region Texture2D
    /// <summary>
    /// An image: its size, and the PNG bytes it was loaded from (a blank white image otherwise).
    /// </summary>
    public class Texture2D : Object
    {
        private int _width;
        private int _height;
        private byte[] _png;

        public Texture2D(int width, int height)
        {
            _width = width;
            _height = height;
        }

        public int width
        {
            get { return _width; }
        }

        public int height
        {
            get { return _height; }
        }

        /// <summary>
        /// Takes PNG or JPEG bytes; the size comes from their header. Other bytes give false and an 8x8 image.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            _png = null;
            int w, h;
            if (PngSize(data, out w, out h))
            {
                _png = (byte[])data.Clone();
            }
            else if (!JpegSize(data, out w, out h))
            {
                _width = _height = 8;
                return false;
            }
            _width = w;
            _height = h;
            return true;
        }

        /// <summary>
        /// The PNG the texture was loaded from, or a blank white PNG of its size.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            // Unity's EncodeToPNG encodes the texture's current pixels. This stub keeps no pixels,
            // so it handles each case differently. A PNG-loaded texture returns a copy of its
            // original bytes. A JPEG-loaded texture or one made by the constructor returns an
            // all-white image of its size. A width or height of 0 is raised to 1 first.
            return _png != null ? (byte[])_png.Clone() : Png.EncodeBlank(Math.Max(1, _width), Math.Max(1, _height));
        }

        private static bool PngSize(byte[] data, out int w, out int h)
        {
            w = h = 0;
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data == null || data.Length < 24)
            {
                return false;
            }
            for (int i = 0; i < 8; i++)
            {
                if (data[i] != signature[i])
                {
                    return false;
                }
            }
            w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return w > 0 && h > 0;
        }

        private static bool JpegSize(byte[] data, out int w, out int h)
        {
            w = h = 0;
            if (data == null || data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
            {
                return false;
            }
            int i = 2;
            while (i + 8 < data.Length)
            {
                if (data[i] != 0xFF)
                {
                    i++;
                    continue;
                }
                int marker = data[i + 1];
                if (marker == 0xFF)
                {
                    i++;
                    continue;
                }
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    h = (data[i + 5] << 8) | data[i + 6];
                    w = (data[i + 7] << 8) | data[i + 8];
                    return w > 0 && h > 0;
                }
                if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD8))
                {
                    i += 2;
                    continue;
                }
                i += 2 + ((data[i + 2] << 8) | data[i + 3]);
            }
            return false;
        }
    }

    /// <summary>
    /// A small PNG writer: 8-bit RGBA, no filtering, zlib-compressed.
    /// </summary>
    internal static class Png
    {
        private static readonly uint[] crcTable = MakeCrcTable();

        internal static byte[] EncodeBlank(int width, int height)
        {
            MemoryStream output = new MemoryStream();
            output.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(output, "IHDR", header);
            MemoryStream compressed = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(compressed, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + width * 4];
                for (int i = 1; i < row.Length; i++)
                {
                    row[i] = 255;
                }
                for (int y = 0; y < height; y++)
                {
                    zlib.Write(row, 0, row.Length);
                }
            }
            WriteChunk(output, "IDAT", compressed.ToArray());
            WriteChunk(output, "IEND", new byte[0]);
            return output.ToArray();
        }

        private static void WriteChunk(Stream output, string type, byte[] data)
        {
            byte[] length = new byte[4];
            WriteInt(length, 0, data.Length);
            output.Write(length, 0, 4);
            byte[] typeAndData = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
            {
                typeAndData[i] = (byte)type[i];
            }
            Buffer.BlockCopy(data, 0, typeAndData, 4, data.Length);
            output.Write(typeAndData, 0, typeAndData.Length);
            byte[] crc = new byte[4];
            WriteInt(crc, 0, (int)Crc32(typeAndData));
            output.Write(crc, 0, 4);
        }

        private static void WriteInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }

        private static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFF;
        }

        private static uint[] MakeCrcTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }
    }
    #endregion

    #region Sprite
    /// <summary>
    /// A part of a texture to draw.
    /// </summary>
    public class Sprite : Object
    {
        private Texture2D _texture;
        private Rect _rect;

        public Texture2D texture
        {
            get { return _texture; }
        }

        /// <summary>
        /// The pivot argument is ignored here, and the rect goes into a private field with no
        /// getter. In Unity the sprite keeps both its pivot and its rect and exposes them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite sprite = new Sprite();
            sprite._texture = texture;
            sprite._rect = rect;
            return sprite;
        }
    }
    #endregion

    #region Components Without A Device
    public class AudioClip : Object
    {
    }

    /// <summary>
    /// There is no sound device: playing does nothing.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void PlayOneShot(AudioClip clip)
        {
        }

        /// <summary>
        /// In Unity this creates a temporary game object with an AudioSource that plays the clip at
        /// the given position and then destroys itself. This stub creates no object, so nothing
        /// appears in the scene.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The first active and enabled camera tagged "MainCamera".
        /// </summary>
        public static Camera main
        {
            get
            {
                foreach (Object found in FindObjectsOfType(typeof(Camera)))
                {
                    if (((Camera)found).enabled && ((Camera)found).gameObject.tag == "MainCamera")
                    {
                        return (Camera)found;
                    }
                }
                return null;
            }
        }
    }

    public class Canvas : Behaviour
    {
        /// <summary>
        /// Nothing is laid out here: does nothing.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = value; }
        }
    }

    public class Animator : Behaviour
    {
    }
    #endregion
}
