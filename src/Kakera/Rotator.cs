/*
 * Spins its object each frame at rotationVector degrees per second.
 */
using UnityEngine;

namespace Kakera
{
    public class Rotator : MonoBehaviour
    {
        [SerializeField]
        private Vector3 rotationVector;

        private void Update()
        {
            transform.Rotate(rotationVector * Time.deltaTime);
        }
    }
}
