/*
 * Each frame, eases the object's rotation about the Z axis toward 180 degrees, then snaps it back
 * to 0 to repeat.
 */
using UnityEngine;

namespace NorleTro.SceneTransition
{
    public class LoadingSpinner : MonoBehaviour
    {
        public float speed = 0.05f;

        // Update is called once per frame
        void Update()
        {
            Quaternion targetRotation = Quaternion.AngleAxis(180, Vector3.forward);

            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, speed);

            // Slerp by a fixed fraction never fully arrives, so the reset fires within 1 degree.
            if (Quaternion.Angle(transform.rotation, targetRotation) < 1)
            {
                transform.rotation = Quaternion.AngleAxis(0, Vector3.forward);
            }
        }
    }
}
