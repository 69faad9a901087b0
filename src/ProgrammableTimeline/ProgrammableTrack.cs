/*
 * Builds the timeline mixer for a track that runs clip-based programs, and keeps one
 * ProgramContext per PlayableDirector in static tables shared by every track. The first time a
 * director builds this track type, CreateTrackMixer makes the context and seeds it with this
 * track's constant and local variable lists. It then applies any values queued in PreVariables,
 * initializes the context with the track's clips and bound object, and hands it to
 * ProgrammableMixerBehaviour. Other code reads the context through GetContext.
 */
using ProgrammableTimeline.Core.Program;
using ProgrammableTimeline.Core.Parameter;
using System;
using UnityEngine;
using System.Collections.Generic;
using ProgrammableTimeline.Core.Clip;
using UnityEngine.Timeline;
using UnityEngine.Playables;
using ProgrammableTimeline.Operator.Control;
using ProgrammableTimeline.Operator.Process;
using ProgrammableTimeline.Operator.Function;
using ProgrammableTimeline.Operator.Animator;
using ProgrammableTimeline.Operator.Animation;
using ProgrammableTimeline.Operator.System;

namespace ProgrammableTimeline
{
    [
        TrackColor(0.85124344f, 0.3079412f, 0.3883002f),
        TrackClipType(typeof(LabelClip)),
        TrackClipType(typeof(JumpClip)),
        TrackClipType(typeof(IfClip)),
        TrackClipType(typeof(WhileClip)),
        TrackClipType(typeof(RepeatClip)),
        TrackClipType(typeof(CalcClip)),
        TrackClipType(typeof(CastClip)),
        TrackClipType(typeof(FunctionClip)),
        TrackClipType(typeof(EventClip)),
        TrackClipType(typeof(MaterialAnimationClip)),
        TrackClipType(typeof(AnimatorWaitClip)),
        TrackClipType(typeof(AnimatorPlayClip)),
        TrackClipType(typeof(AnimatorParameterClip)),
        TrackClipType(typeof(LogClip)),
        TrackClipType(typeof(ProcessClip)),
        TrackClipType(typeof(MuteClip)),
        TrackBindingType(typeof(GameObject))
    ]
    public class ProgrammableTrack : TrackAsset
    {
        [Serializable]
        public class VariableListAttribute : PropertyAttribute
        {
        }

        public ProgramContext Context;

        [HideInInspector]
        public List<VariableDeclaration> ConstVariables;

        [HideInInspector]
        public List<VariableDeclaration> LocalVariables;

        /// <summary>
        /// Keyed by director only, so several ProgrammableTracks played by one director share the
        /// first context created, including its variable lists.
        /// </summary>
        public static Dictionary<PlayableDirector, ProgramContext> Contexts = new Dictionary<PlayableDirector, ProgramContext>();
        /// <summary>
        /// Values to put into a director's context the next time its mixer is built; the entry is
        /// removed once applied.
        /// </summary>
        public static Dictionary<PlayableDirector, Dictionary<string, object>> PreVariables = new Dictionary<PlayableDirector, Dictionary<string, object>>();

        /// <summary>
        /// Returns null until a mixer has been created for that director.
        /// </summary>
        public static ProgramContext GetContext(PlayableDirector playableDirector)
        {
            if (Contexts.ContainsKey(playableDirector))
            {
                return Contexts[playableDirector];
            }
            return null;
        }

        public override Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount)
        {
            PlayableDirector playableDirector = go.GetComponent<PlayableDirector>();
            // Falls back to the director's own GameObject when the track has no binding.
            GameObject boundObject = (playableDirector.GetGenericBinding(this) as GameObject);

            if (boundObject == null)
            {
                boundObject = go;
            }
            if (!Contexts.ContainsKey(playableDirector))
            {
                // Null lists are replaced by empty ones before the context takes them.
                if (ConstVariables == null)
                {
                    ConstVariables = new List<VariableDeclaration>();
                }
                if (LocalVariables == null)
                {
                    LocalVariables = new List<VariableDeclaration>();
                }
                Contexts[playableDirector] = new ProgramContext(playableDirector, ConstVariables, LocalVariables);
            }

            Context = Contexts[playableDirector];

            // Applied after the context exists and before Initialize, then removed, so each queued
            // set is used once.
            if (PreVariables.ContainsKey(playableDirector))
            {
                foreach (var pair in PreVariables[playableDirector])
                {
                    Context.Set(pair.Key, pair.Value);
                }

                PreVariables.Remove(playableDirector);
            }

            // Points this track's serialized lists at the context's lists; for a reused context
            // these belong to the track that created it.
            ConstVariables = Context.ConstVariables;
            LocalVariables = Context.LocalVariables;

            // Runs on every mixer build, including when the context is reused.
            Context.Initialize(this, GetClips(), boundObject);
            // The mixer is created with the input count Timeline passes in, one input per clip.
            ScriptPlayable<ProgrammableMixerBehaviour> scriptPlayable = ScriptPlayable<ProgrammableMixerBehaviour>.Create(graph, inputCount);
            ProgrammableMixerBehaviour behaviour = scriptPlayable.GetBehaviour();
            behaviour.Initialize(Context);
            return scriptPlayable;
        }
    }
}
