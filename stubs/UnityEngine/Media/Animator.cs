// Stand-in for the Unity engine: Animator (parameters kept, nothing animated) and CanvasGroup.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the parameters and the last state played so they can be shown; there is no state
    /// machine, so nothing moves and a trigger stays set until ResetTrigger.
    /// </summary>
    public class Animator : Behaviour
    {
        [NonSerialized]
        private Dictionary<string, object> m_Values = new Dictionary<string, object>();

        [NonSerialized]
        private string m_State;

        /// <summary>Stand-in hook: the parameters set so far (bool, int, float; a trigger is a bool).</summary>
        public IReadOnlyDictionary<string, object> Values
        {
            get { return Table; }
        }

        /// <summary>Stand-in hook: the state last asked for with Play (null before).</summary>
        public string PlayedState
        {
            get { return m_State; }
        }

        public void SetBool(string name, bool value)
        {
            Table[name] = value;
        }

        public bool GetBool(string name)
        {
            object value;
            return Table.TryGetValue(name, out value) && value is bool b && b;
        }

        public void SetTrigger(string name)
        {
            Table[name] = true;
        }

        public void ResetTrigger(string name)
        {
            Table[name] = false;
        }

        public void SetInteger(string name, int value)
        {
            Table[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            Table[name] = value;
        }

        /// <summary>Remembers the state name; nothing is played.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_State = stateName;
        }

        private Dictionary<string, object> Table
        {
            get
            {
                if (m_Values == null)
                {
                    m_Values = new Dictionary<string, object>();
                }
                return m_Values;
            }
        }
    }

    /// <summary>
    /// Alpha, interactable and raycast blocking for a UI subtree. Buttons under a group that is not
    /// interactable do not click, and Graphics under a group that does not block raycasts are not
    /// hit (as in Unity); alpha is only kept.
    /// </summary>
    public class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;

        [SerializeField]
        private bool m_Interactable = true;

        [SerializeField]
        private bool m_BlocksRaycasts = true;

        [SerializeField]
        private bool m_IgnoreParentGroups = false;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }

        /// <summary>When set, groups above this one are not consulted.</summary>
        public bool ignoreParentGroups
        {
            get { return m_IgnoreParentGroups; }
            set { m_IgnoreParentGroups = value; }
        }

        /// <summary>
        /// Whether the groups on component's GameObject and above allow it: each enabled group (one
        /// per GameObject) must have the flag chosen by allows, up to a group that ignores parent groups.
        /// </summary>
        internal static bool Allows(Component component, Func<CanvasGroup, bool> allows)
        {
            for (Transform t = component.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled)
                {
                    continue;
                }
                if (!allows(group))
                {
                    return false;
                }
                if (group.ignoreParentGroups)
                {
                    return true;
                }
            }
            return true;
        }
    }
}
