// Stand-in for the Unity engine: the inspector attributes the scripts use.
using System;

namespace UnityEngine
{
    /// <summary>A private field that is serialized (so Instantiate copies it).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    /// <summary>A serialized field not shown in the inspector (still copied by Instantiate).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
