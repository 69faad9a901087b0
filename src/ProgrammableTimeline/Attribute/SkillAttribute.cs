/*
 * Declares the inspector attributes of the programmable timeline and FunctionOperator, which calls
 * a method chosen by a "Class/Method" string through reflection. Invoke resolves the type and a
 * component of that name on the target object, then builds the argument list one parameter at a
 * time from the object slots and from the string Arguments evaluated against a ProgramContext. It
 * writes the return value back into a context variable. LabelAttribute turns the context's label
 * table into a choice list with a leading "-" entry.
 */
using UnityEngine;
using System;
using System.Reflection;
using ProgrammableTimeline.Core.Parameter;
using ProgrammableTimeline.Core.Program;
using System.Collections.Generic;
using UnityEngine.Timeline;
using ProgrammableTimeline.Core.Clip;

namespace ProgrammableTimeline.Attribute
{

    [Serializable]
    public class VariableAttribute : PropertyAttribute
    {
        /// <summary>
        /// Optional type the attributed variable is meant to hold; it is null when the constructor
        /// gets no argument.
        /// </summary>
        public Type Type;

        public VariableAttribute(Type type = null)
        {
            this.Type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Field)]
    public class EnumDisplayNameAttribute : PropertyAttribute
    {
        /// <summary>
        /// Text shown in place of the enum member's own name.
        /// </summary>
        public string label;

        public EnumDisplayNameAttribute(string label)
        {
            this.label = label;
        }
    }

    [Serializable]
    public class LabelAttribute : PropertyAttribute
    {
        /// <summary>
        /// Builds the choices from context.Labels in its enumeration order, after a "-" entry at
        /// index 0. For labels start and loop the result is "-", "start", "loop", so index 0 never
        /// names a label.
        /// </summary>
        public string[] GetLabels(ProgramContext context)
        {
            List<string> labels = new List<string>() { "-" };

            foreach (KeyValuePair<string, double> pair in context.Labels)
            {
                labels.Add(pair.Key);
            }

            return labels.ToArray();
        }
    }

    [Serializable]
    public class FunctionOperator
    {
        /// <summary>
        /// Expected as "ClassName/MethodName"; both GetMethod and Invoke split on '/' and use only
        /// the first two parts.
        /// </summary>
        public string Method = "";
        /// <summary>
        /// One string per method parameter, indexed by parameter position and evaluated by
        /// ParameterUtils.GetValue.
        /// </summary>
        [Parameter]
        public string[] Arguments;
        /// <summary>
        /// Up to four UnityEngine.Object arguments, consumed in parameter order by Invoke.
        /// </summary>
        [HideInInspector]
        public UnityEngine.ExposedReference<UnityEngine.Object>
            ObjectArguments0,
            ObjectArguments1,
            ObjectArguments2,
            ObjectArguments3;
        /// <summary>
        /// Name of the context variable that receives the call's return value.
        /// </summary>
        [Variable]
        public string Return;

        /// <summary>
        /// Returns null when Method has no '/' or when Type.GetType can't resolve the class name;
        /// Type.GetMethod throws AmbiguousMatchException when the method name is overloaded.
        /// </summary>
        public MethodInfo GetMethod(GameObject gameObject)
        {
            string[] split = Method.Split('/');
            if (split.Length < 2)
            {
                return null;
            }

            string className = split[0];
            string methodName = split[1];

            Type type = Type.GetType(className);
            return type?.GetMethod(methodName);
        }

        public void Invoke(GameObject gameObject, ProgramContext programContext, UnityEngine.IExposedPropertyTable resolver)
        {
            string[] split = Method.Split('/');
            if (split.Length < 2)
            {
                return;
            }

            string className = split[0];
            string methodName = split[1];

            Type type = Type.GetType(className);
            // Looks up the instance by the same class-name string; this component is the target
            // passed to MethodInfo.Invoke.
            Component component = gameObject.GetComponent(className);

            MethodInfo method = type?.GetMethod(methodName);
            if (method == null) return;
            ParameterInfo[] parameters = method.GetParameters();
        
            List<object> callParams = new List<object>();

            int setCount = 0;
            // setCount counts every parameter, while objectParamCount counts only the object ones.
            int objectParamCount = 0;

            foreach (var parameter in parameters)
            {
                // IsSubclassOf is false for a parameter declared exactly as UnityEngine.Object, so
                // such a parameter reads from Arguments instead of the object slots.
                if (parameter.ParameterType.IsSubclassOf(typeof(UnityEngine.Object)))
                {
                    if (objectParamCount == 0)
                    {
                        callParams.Add(ObjectArguments0.Resolve(resolver));
                    }
                    else if (objectParamCount == 1)
                    {
                        callParams.Add(ObjectArguments1.Resolve(resolver));
                    }
                    else if (objectParamCount == 2)
                    {
                        callParams.Add(ObjectArguments2.Resolve(resolver));
                    }
                    else if (objectParamCount == 3)
                    {
                        callParams.Add(ObjectArguments3.Resolve(resolver));
                    }
                    objectParamCount++;
                }
                else
                {
                    // Indexed by parameter position, not by how many non-object parameters came
                    // before. For Foo(GameObject g, int n), g takes ObjectArguments0 and n reads
                    // Arguments[1], so Arguments[0] goes unused.
                    object value = ParameterUtils.GetValue(Arguments[setCount], programContext, parameter.ParameterType);
                    callParams.Add(value);
                }

                setCount++;
            }

            // The result is null for a void method.
            object result = method.Invoke(component, callParams.ToArray());

            // The return value is stored only into a variable that already exists in the context;
            // otherwise it is dropped.
            if (programContext.Exist(Return))
            {
                programContext.Set(Return, result);
            }
        }
    }
    public class FunctionOperatorAttribute : PropertyAttribute
    {
    }

    [Serializable]
    public class ParameterAttribute : PropertyAttribute
    {
        /// <summary>
        /// Optional type of value the parameter should evaluate to; null when none is given.
        /// </summary>
        public readonly Type Type;
        //コンスタントにある値を含めるか
        public bool IncludeConstVariable;

        public ParameterAttribute(Type type = null)
        {
            this.Type = type;
        }
    }
}
