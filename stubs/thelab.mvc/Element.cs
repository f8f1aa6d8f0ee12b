// Replacement for thelab.mvc (the "thelab" Unity MVC framework): Element, the base of every model, view and controller.
using UnityEngine;

namespace thelab.mvc
{
    /// <summary>
    /// A part of the application: finds the scene's application and sends notifications through it.
    /// </summary>
    public class Element : MonoBehaviour
    {
        private BaseApplication m_app;

        /// <summary>The first application found in the scene, cached until it is destroyed.</summary>
        public BaseApplication app
        {
            get { return m_app = Assert(m_app, true); }
        }

        /// <summary>
        /// Returns the variable if it is set; otherwise the first T found in this object's active
        /// children (this object first, depth first), or in the whole scene if global.
        /// </summary>
        public T Assert<T>(T p_var, bool p_global = false) where T : Object
        {
            if (p_var != null)
            {
                return p_var;
            }
            return p_global ? FindObjectOfType<T>() : GetComponentInChildren<T>();
        }

        /// <summary>
        /// The T at the path below this object (this object itself for an empty path); null if the
        /// path or the component is missing.
        /// </summary>
        public T Find<T>(string p_path = "") where T : Object
        {
            Transform found = string.IsNullOrEmpty(p_path) ? transform : transform.Find(p_path);
            if (found == null)
            {
                return null;
            }
            if (typeof(T) == typeof(GameObject))
            {
                return found.gameObject as T;
            }
            return found.GetComponent(typeof(T)) as T;
        }

        /// <summary>Sends the notification, from this element, to every controller of the application.</summary>
        public void Notify(string p_event, params object[] p_data)
        {
            app.Notify(p_event, this, p_data);
        }
    }
}
