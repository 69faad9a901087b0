/*
 * Calls the function operator selected for the clip. Create stores the graph and target, so it
 * must run before Start. Start invokes Function with that target, the program context and the
 * graph's resolver.
 */
using System;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;
using ProgrammableTimeline.Attribute;
using ProgrammableTimeline.Core.Clip;

namespace ProgrammableTimeline.Operator.Function
{
    [Serializable]
    public class FunctionClip : OperatorClip
    {
        [FunctionOperator]
        public FunctionOperator Function;
        public PlayableGraph Graph { get; set; }
        public GameObject Target { get; set; }
        public override string DisplayName(TimelineClip clip)
        {
            // Method is expected to contain a slash. Example: a Method of "Player/Jump" shows
            // "Jump()", and a value with no slash shows "-".
            var method = Function.Method.Split('/');
            if (method.Length < 2)
            {
                return "-";
            }
            return method[1] + "()";
        }
        public override void Create(PlayableGraph graph, GameObject target)
        {
            Graph = graph;
            Target = target;
        }
        public override bool Start()
        {
            Function.Invoke(Target, _programContext, Graph.GetResolver());
            return true;
        }
    }
}
