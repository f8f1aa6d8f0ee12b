/*
 * Pans the attached camera while the left mouse button is held, so the world point grabbed at the
 * press stays under the cursor.
 */
using UnityEngine;

namespace Telbevex.CameraUtilities
{
    public class DragCamera2D : MonoBehaviour {

        private Vector2 lastPos;
        private bool drag = false;

        void Update () {
            if(Input.GetMouseButtonDown(0))
            {
                drag = true;
                lastPos = GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
            }

            if (drag)
            {
                Vector2 pos = GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
                // Moving by lastPos - pos puts the grabbed point back under the cursor: grabbed at
                // x 2 with the cursor now over x 3, the camera shifts by -1.
                transform.position += (Vector3)(lastPos - pos);
            }

            if(Input.GetMouseButtonUp(0))
            {
                drag = false;
            }
        }

        public void reset()
        {
            lastPos = GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);
        }
    }
}
