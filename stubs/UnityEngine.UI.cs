// Stand-in for Unity's UI (namespace UnityEngine.UI): nothing is drawn; StandIn.Host prints it and
// taps it. EventTrigger stands in for UnityEngine.EventSystems' pointer enter and exit.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.UI
{
    /// <summary>
    /// The calls that the editor saves on a UI event: a target object, a method and at most one
    /// argument, or a static method. A call without an argument to a one-string method gets the
    /// event's text.
    /// </summary>
    [Serializable]
    public class PersistentCalls
    {
        [Serializable]
        class Call
        {
            public Object target;
            public Type type;
            public string method;
            public object[] arguments;
        }

        readonly List<Call> calls = new List<Call>();

        public void Add(Object target, string method, params object[] arguments)
        {
            calls.Add(new Call { target = target, type = target.GetType(), method = method, arguments = arguments });
        }

        public void AddStatic(Type type, string method)
        {
            calls.Add(new Call { type = type, method = method, arguments = new object[0] });
        }

        public void Invoke(string text = null)
        {
            foreach (Call call in calls.ToArray())
            {
                bool isStatic = (object)call.target == null;
                if (!isStatic && call.target == null)
                    continue;
                foreach (MethodInfo m in call.type.GetMethods(isStatic ? BindingFlags.Public | BindingFlags.Static : BindingFlags.Public | BindingFlags.Instance))
                {
                    ParameterInfo[] p = m.GetParameters();
                    object[] args = call.arguments.Length == 0 && p.Length == 1 && p[0].ParameterType == typeof(string) && text != null
                        ? new object[] { text } : call.arguments;
                    if (m.Name == call.method && p.Length == args.Length && (p.Length == 0 || p[0].ParameterType.IsInstanceOfType(args[0])))
                    {
                        m.Invoke(call.target, args);
                        break;
                    }
                }
            }
        }
    }

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        float fill = 1;

        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }

    public class Outline : MonoBehaviour { }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public PersistentCalls onClick = new PersistentCalls();
    }

    public class InputField : Selectable
    {
        string value = "";
        public Text textComponent;
        public PersistentCalls onEndEdit = new PersistentCalls();

        public string text
        {
            get { return value; }
            // Setting text here only stores the value and copies it to textComponent; Unity's
            // InputField setter also enforces its character limit and raises onValueChanged, which
            // this stub does not do.
            set
            {
                this.value = value;
                if (textComponent != null)
                    textComponent.text = value;
            }
        }
    }

    public class EventTrigger : MonoBehaviour
    {
        public PersistentCalls pointerEnter = new PersistentCalls();
        public PersistentCalls pointerExit = new PersistentCalls();
    }
}
