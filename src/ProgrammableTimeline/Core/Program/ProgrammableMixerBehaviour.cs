/*
 * Mixer behaviour that drives a program by calling its context's Execute on every processed frame.
 * Initialize must supply the context before the first frame, since ProcessFrame uses it without a
 * null check.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace ProgrammableTimeline.Core.Program {
    public class ProgrammableMixerBehaviour : PlayableBehaviour {
        private ProgramContext _context;

        public void Initialize(ProgramContext programContext) {
            _context = programContext;
        }

        public override void OnPlayableCreate(Playable playable) {
        }

        public override void ProcessFrame(Playable playable, FrameData info, object playerData) {
            _context.Execute();
        }

        public override void OnPlayableDestroy(Playable playable) {
        }
    }
}
