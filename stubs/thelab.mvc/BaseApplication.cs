// Replacement for thelab.mvc (the "thelab" Unity MVC framework): BaseApplication, the root of a scene's model, view and controller.
using UnityEngine;

namespace thelab.mvc
{
    /// <summary>
    /// The root of the scene's MVC tree. Notifications sent through it reach every Controller
    /// component under it, inactive ones included.
    /// </summary>
    public class BaseApplication : Element
    {
        private static bool s_loaded;
        private Model m_model;
        private View m_view;
        private Controller m_controller;

        /// <summary>The first Model under the application, depth first.</summary>
        public Model model
        {
            get { return m_model = Assert(m_model); }
        }

        /// <summary>The first View under the application, depth first.</summary>
        public View view
        {
            get { return m_view = Assert(m_view); }
        }

        /// <summary>The first Controller under the application, depth first.</summary>
        public Controller controller
        {
            get { return m_controller = Assert(m_controller); }
        }

        /// <summary>Sends "scene.load" at the first scene start of the run, then "scene.start".</summary>
        protected virtual void Start()
        {
            if (!s_loaded)
            {
                s_loaded = true;
                Notify("scene.load", this);
            }
            Notify("scene.start", this);
        }

        /// <summary>
        /// Calls OnNotification on every Controller under the application, walking the tree depth
        /// first (parents before children, in child order).
        /// </summary>
        public void Notify(string p_event, Object p_target, params object[] p_data)
        {
            Traverse(transform, p_event, p_target, p_data);
        }

        private static void Traverse(Transform node, string p_event, Object p_target, object[] p_data)
        {
            foreach (Controller listener in node.GetComponents<Controller>())
            {
                listener.OnNotification(p_event, p_target, p_data);
            }
            for (int i = 0; i < node.childCount; i++)
            {
                Traverse(node.GetChild(i), p_event, p_target, p_data);
            }
        }
    }

    /// <summary>An application whose model, view and controller are of the given types.</summary>
    public class BaseApplication<M, V, C> : BaseApplication where M : Element where V : Element where C : Element
    {
        private M m_model;
        private V m_view;
        private C m_controller;

        public new M model
        {
            get { return m_model = Assert(m_model); }
        }

        public new V view
        {
            get { return m_view = Assert(m_view); }
        }

        public new C controller
        {
            get { return m_controller = Assert(m_controller); }
        }
    }
}
