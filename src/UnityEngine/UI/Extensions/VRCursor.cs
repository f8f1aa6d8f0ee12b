/*
 * Moves a cursor object with the mouse and passes trigger enter, trigger exit and clicks to
 * VRInputModule. The trigger callbacks track currentCollider, and Update reads it to decide
 * whether a click submits.
 */
namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Extensions/VR Cursor")]
    public class VRCursor : MonoBehaviour
    {
        public float xSens;
        public float ySens;

        private Collider currentCollider;

        void Update()
        {
            Vector3 cursorPosition;
            // Scales mouse pixels by the sensitivities, with y shifted down by 1: mouse y 200 at
            // ySens 0.01 gives 1.
            cursorPosition.x = Input.mousePosition.x * xSens;
            cursorPosition.y = Input.mousePosition.y * ySens - 1f;
            // Keeps the current depth, so only x and y follow the mouse.
            cursorPosition.z = transform.position.z;
            transform.position = cursorPosition;

            // Published after the move, so the module sees this frame's position.
            VRInputModule.cursorPosition = transform.position;

            // Unity's bool check skips the click when no collider is held or the held one was
            // destroyed.
            if (Input.GetMouseButtonDown(0) && currentCollider)
            {
                VRInputModule.PointerSubmit(currentCollider.gameObject);
            }
        }

        void OnTriggerEnter(Collider other)
        {
            VRInputModule.PointerEnter(other.gameObject);
            currentCollider = other;
        }

        void OnTriggerExit(Collider other)
        {
            VRInputModule.PointerExit(other.gameObject);
            // Clears whichever collider exits, so with overlapping triggers the last event
            // decides.
            currentCollider = null;
        }
    }
}
