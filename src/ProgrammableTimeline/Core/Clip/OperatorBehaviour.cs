/*
 * Empty playable behaviour used as the template for clip playables.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace ProgrammableTimeline.Core.Clip {
    public class OperatorBehaviour : PlayableBehaviour {
    }
}
