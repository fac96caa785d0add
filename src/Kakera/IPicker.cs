namespace Kakera
{
    /// <summary>
    /// A platform's image picker. The picked image comes back through Unimgpicker's OnComplete.
    /// </summary>
    internal interface IPicker
    {
        void Show(string title, string outputFileName, int maxSize);
    }
}
