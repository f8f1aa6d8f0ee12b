// Replacement for thelab.mvc (the "thelab" Unity MVC framework): Model, View and Controller, plain and typed by application.
using UnityEngine;

namespace thelab.mvc
{
    /// <summary>Holds the application's data.</summary>
    public class Model : Element
    {
    }

    /// <summary>A Model whose app is of the given application type.</summary>
    public class Model<T> : Model where T : BaseApplication
    {
        public new T app
        {
            get { return (T)base.app; }
        }
    }

    /// <summary>Shows the application and sends the player's actions as notifications.</summary>
    public class View : Element
    {
    }

    /// <summary>A View whose app is of the given application type.</summary>
    public class View<T> : View where T : BaseApplication
    {
        public new T app
        {
            get { return (T)base.app; }
        }
    }

    /// <summary>Receives every notification of the application.</summary>
    public class Controller : Element
    {
        /// <summary>Called for each notification; the base handles none.</summary>
        public virtual void OnNotification(string p_event, Object p_target, params object[] p_data)
        {
        }
    }

    /// <summary>A Controller whose app is of the given application type.</summary>
    public class Controller<T> : Controller where T : BaseApplication
    {
        public new T app
        {
            get { return (T)base.app; }
        }
    }
}
