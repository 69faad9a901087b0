/*
 * Serialized declaration of one program variable: its type and name, with its value as text in
 * Value or an object reference in ObjectValue.
 */
using UnityEngine;

namespace ProgrammableTimeline.Core.Parameter {
    [System.Serializable]
    public class VariableDeclaration {
        [HideInInspector]
        public VariableType Type;

        [HideInInspector]
        public string Name;

        [HideInInspector]
        public string Value;

        [HideInInspector]
        public Object ObjectValue;
    }
}
