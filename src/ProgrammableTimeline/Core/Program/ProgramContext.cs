/*
 * Runs a timeline as a program. Initialize turns clips into labels and time-stamped programs, and
 * Execute fires each program whose time the playhead has crossed since the last pass. Variables
 * from the declarations live in one name-keyed dictionary that clips read and write through Get,
 * Set and Convert. Jump moves the playhead to a label or time and executes straight away, so clips
 * can loop or skip by calling it from Start or End. Execute and Jump share _previousTime, which
 * decides which programs the next pass sees.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ProgrammableTimeline.Core.Clip;
using ProgrammableTimeline.Core.Parameter;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Object = UnityEngine.Object;

namespace ProgrammableTimeline.Core.Program {
    public class ProgramContext {
        /// <summary>
        /// One scheduled call. time is when it fires, target says whether it calls the clip's Start
        /// or a block's End, and start and end copy the clip's range.
        /// </summary>
        public class Program {
            public double start;
            public double end;
            public double time;
            public OperatorClip      clip;
            public Target            target;
            public ProgrammableTrack track;

            public enum Target {
                Start,
                End
            }
        }

        private readonly PlayableDirector _playableDirector;
        private readonly List<Program>    _programs       = new List<Program>();
        /// <summary>
        /// Process clips are kept apart from _programs because they get a progress update on each
        /// Execute where their clamped progress changed, not a single call.
        /// </summary>
        private readonly List<Program>    _updatePrograms = new List<Program>();
        /// <summary>
        /// End of the time window already handled. Starting at -1 makes the first pass at time 0
        /// include programs at exactly 0, since the window is (previous, now].
        /// </summary>
        private          double           _previousTime   = -1;

        public List<VariableDeclaration> ConstVariables;

        public List<VariableDeclaration> LocalVariables;
        
        public PlayableDirector PlayableDirector => _playableDirector;
        public TimelineAsset    TimelineAsset    => _playableDirector.playableAsset as TimelineAsset;

        /// <summary>
        /// Gives the first program stored for the clip, which for a block clip is its Start entry,
        /// or null.
        /// </summary>
        public Program GetProgram(OperatorClip clip) {
            return _programs.FirstOrDefault(v => v.clip == clip);
        }

        /// <summary>
        /// Maps a label name to the start time of the first label clip with that name.
        /// </summary>
        public Dictionary<string, double> Labels {
            get;
        } = new Dictionary<string, double>();

        public Dictionary<string, object> Variables {
            get;
        } = new Dictionary<string, object>();

        /// <summary>
        /// Constant declarations load first and local ones second, so a local with a constant's
        /// name overwrites its value in Variables. Text is parsed with Convert, so text that
        /// doesn't parse gives the type's default, and Object variables start null.
        /// </summary>
        public ProgramContext(PlayableDirector playableDirector, List<VariableDeclaration> constVariables, List<VariableDeclaration> localVariables) {
            _playableDirector = playableDirector;
            // A null list is swapped for an empty one, so later loops over ConstVariables and
            // LocalVariables need no null checks.
            if (constVariables == null) {
                constVariables = new List<VariableDeclaration>();
            }

            ConstVariables = constVariables;
            foreach (var v in ConstVariables) {
                switch (v.Type) {
                    case VariableType.String:
                        Variables[v.Name] = v.Value;
                        break;
                    case VariableType.Int:
                        Variables[v.Name] = Convert<int>(v.Value);
                        break;
                    case VariableType.Float:
                        Variables[v.Name] = Convert<float>(v.Value);
                        break;
                    case VariableType.Double:
                        Variables[v.Name] = Convert<double>(v.Value);
                        break;
                    case VariableType.Bool:
                        Variables[v.Name] = Convert<bool>(v.Value);
                        break;
                    case VariableType.Object:
                        Variables[v.Name] = null;
                        break;
                }
            }

            if (localVariables == null) {
                localVariables = new List<VariableDeclaration>();
            }

            LocalVariables = localVariables;
            foreach (var v in LocalVariables) {
                switch (v.Type) {
                    case VariableType.String:
                        Variables[v.Name] = v.Value;
                        break;
                    case VariableType.Int:
                        Variables[v.Name] = Convert<int>(v.Value);
                        break;
                    case VariableType.Float:
                        Variables[v.Name] = Convert<float>(v.Value);
                        break;
                    case VariableType.Double:
                        Variables[v.Name] = Convert<double>(v.Value);
                        break;
                    case VariableType.Bool:
                        Variables[v.Name] = Convert<bool>(v.Value);
                        break;
                    case VariableType.Object:
                        Variables[v.Name] = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Registers label clips and turns every operator clip into programs: a Start program at
        /// the clip start, a Process entry for process clips, and an End program just before the
        /// end for block clips. Old entries for the same clip are removed first, so calling this
        /// again with the same clips replaces their programs instead of duplicating them.
        /// </summary>
        public void Initialize(ProgrammableTrack track, IEnumerable<TimelineClip> clips, GameObject target) {
            foreach (var clip in clips) {
                var labelClip = clip.asset as LabelClip;
                if (labelClip != null) {
                    clip.displayName = labelClip.DisplayName(clip);

                    if (string.IsNullOrEmpty(labelClip.Label)) {
                        Debug.LogWarning("Empty label");
                    }
                    else {
                        // With duplicate label names, only the first clip seen keeps the name.
                        if (!Labels.ContainsKey(labelClip.Label)) {
                            Labels.Add(labelClip.Label, clip.start);
                        }
                    }
                }

                var operatorClip = clip.asset as OperatorClip;
                if (operatorClip != null) {
                    clip.displayName = operatorClip.DisplayName(clip);
                    operatorClip._Initialize(this, clip, target);

                    var updateClip = clip.asset as ProcessClip;
                    _updatePrograms.RemoveAll(x => x.clip == updateClip);
                    if (updateClip != null) {
                        _updatePrograms.Add(new Program {
                            track = track,
                            time = clip.start,
                            clip = updateClip,
                            target = Program.Target.Start,
                            start = clip.start,
                            end = clip.end
                        });
                    }
                    
                    // Removes both the Start and the End entries of this clip before they are
                    // added again.
                    _programs.RemoveAll(x => x.clip == operatorClip);
                    _programs.Add(new Program {
                        track = track, 
                        time = clip.start, 
                        clip = operatorClip, 
                        target = Program.Target.Start,
                        start = clip.start, 
                        end = clip.end
                    });

                    // The End program's time is a small fixed offset before the clip end rather
                    // than at it, so it is always earlier than the end itself.
                    if (clip.asset is BlockClip) {
                        _programs.Add(new Program {
                            track = track,
                            time = clip.end - 8.33333333333333333e-3,
                            clip = operatorClip,
                            target = Program.Target.End,
                            start = clip.start,
                            end = clip.end
                        });
                    }
                }
            }
        }

        /// <summary>
        /// One pass. First each process clip gets its progress. Then the programs with time in
        /// (_previousTime, now] on unmuted tracks fire in time order; a MuteClip fires even on a
        /// muted track. A program that returns false, or that leaves the director not playing,
        /// stops the pass once the programs at its own time have run.
        /// </summary>
        public void Execute() {
            var nowTime = _playableDirector.time;
            // An unchanged playhead means nothing new to process or fire.
            if (Math.Abs(nowTime - _previousTime) < double.Epsilon) {
                return;
            }

            foreach (var program in _updatePrograms) {
                var processClip = program.clip as ProcessClip;
                if (processClip == null)
                    continue;

                // Progress is the playhead's position within the clip, clamped to 0..1. A clip
                // from 2 to 6 with the playhead at 4 gets 0.5, and a playhead before 2 gets 0.
                var nowTimeRate = (nowTime - program.start) / (program.end - program.start);
                nowTimeRate = Math.Min(Math.Max(nowTimeRate, 0), 1);

                var preTimeRate = (_previousTime - program.start) / (program.end - program.start);
                preTimeRate = Math.Min(Math.Max(preTimeRate, 0), 1);

                // Process is skipped when the clamped progress didn't change, so a clip lying
                // wholly before or after both the previous and current time isn't called.
                if (Math.Abs(nowTimeRate - preTimeRate) < float.Epsilon) {
                    continue;
                }

                processClip.Process(nowTimeRate);
            }

            // With previous 1.0 and now 1.5, a program at 1.0 fired on the last pass and one at
            // 1.5 fires now.
            var programs = (from x in _programs
                where _previousTime < x.time && x.time <= nowTime
                where !x.track.muted || x.clip is Operator.Control.MuteClip
                orderby x.time
                select x).ToArray();

            // Set before any program fires, so a Jump made from inside a clip leaves its own value
            // in place after this loop ends.
            _previousTime = nowTime;
            // Time of the program that blocked; -1 while nothing has blocked.
            var block = -1d;

            foreach (var program in programs) {
                // Once blocked, programs at the same time still run, but the first later one ends
                // the pass. Blocking at 3.0 still runs another program at 3.0, but none at 3.2.
                if (block >= 0 && Math.Abs(block - program.time) > double.Epsilon) {
                    break;
                }

                switch (program.target) {
                    case Program.Target.Start:
                        if (!program.clip.Start()) {
                            block = program.time;
                        }

                        break;
                    case Program.Target.End:
                        var blockClip = program.clip as BlockClip;
                        if (blockClip != null && !blockClip.End()) {
                            block = program.time;
                        }

                        break;
                }

                // A clip that paused or stopped the director pins both the playhead and
                // _previousTime to its own time and blocks there. Programs after it then fire on a
                // later pass, while it does not fire again.
                if (_playableDirector.state != PlayState.Playing) {
                    _previousTime = program.time;
                    _playableDirector.time = program.time;
                    block = program.time;
                }
            }
        }

        /// <summary>
        /// Only declared names can be set. An unknown name is logged and ignored, and each
        /// successful set is logged.
        /// </summary>
        public void Set(string name, object value) {
            if (!Exist(name)) {
                Debug.LogWarning("This VariableDeclaration is not defined. (" + name + ")");
                return;
            }

            Variables[name] = value;
            
            Debug.Log("name: " + name + ",     value:" + value);
        }

        /// <summary>
        /// An unknown name logs a warning and gives null.
        /// </summary>
        public object Get(string name) {
            if (!Exist(name)) {
                Debug.LogWarning("This VariableDeclaration is not defined. (" + name + ")");
                return null;
            }

            return Variables[name];
        }

        /// <summary>
        /// Goes through Get(name, type), so an unknown name is parsed as a literal of T, and a null
        /// result gives default(T).
        /// </summary>
        public T Get<T>(string name) {
            var obj = Get(name, typeof(T));
            return obj != null ? (T) obj : default;
        }

        /// <summary>
        /// A name that isn't a variable is treated as literal text for type, e.g. Get("5",
        /// typeof(int)) gives 5; text that doesn't parse logs the exception and gives null. A known
        /// variable is returned as stored, with no conversion to type.
        /// </summary>
        public object Get(string name, Type type) {
            if (!Exist(name)) {
                var converter = TypeDescriptor.GetConverter(type);
                try {
                    return converter.ConvertFromString(name);
                }
                catch (Exception e) {
                    Debug.Log(e);
                    return null;
                }
            }

            return Variables[name];
        }

        public bool Exist(string name) {
            return Variables.ContainsKey(name);
        }

        /// <summary>
        /// Returns a "-" entry, then local names, then constant names when includeConstVariable is
        /// set, keeping those whose type is in types. An empty types array matches every variable,
        /// and Object variables match when any requested type derives from UnityEngine.Object.
        /// </summary>
        public string[] GetVariableNames(Type[] types, bool includeConstVariable) {
            var names = new List<string>() {"-"};
            foreach (var local in LocalVariables) {
                if (types.Length == 0) {
                    names.Add(local.Name);
                    continue;
                }
                
                if (
                    local.Type == VariableType.Int && types.Contains(typeof(int))
                    || local.Type == VariableType.Float && types.Contains(typeof(float))
                    || local.Type == VariableType.Double && types.Contains(typeof(double))
                    || local.Type == VariableType.String && types.Contains(typeof(string))
                    || local.Type == VariableType.Bool && types.Contains(typeof(bool))
                    || local.Type == VariableType.Object && types.Any(t => t.IsSubclassOf(typeof(Object)))
                ) {
                    names.Add(local.Name);
                }
            }

            if (includeConstVariable) {
                foreach (var c in ConstVariables) {
                    if (types.Length == 0) {
                        names.Add(c.Name);
                        continue;
                    }
                    
                    if (
                        c.Type == VariableType.Int && types.Contains(typeof(int))
                        || c.Type == VariableType.Float && types.Contains(typeof(float))
                        || c.Type == VariableType.Double && types.Contains(typeof(double))
                        || c.Type == VariableType.String && types.Contains(typeof(string))
                        || c.Type == VariableType.Bool && types.Contains(typeof(bool))
                        || c.Type == VariableType.Object && types.Any(t => t.IsSubclassOf(typeof(Object)))
                    ) {
                        names.Add(c.Name);
                    }
                }
            }

            return names.ToArray();
        }

        /// <summary>
        /// A null type leaves the filter empty, which lists every variable.
        /// </summary>
        public string[] GetVariableNames(Type type, bool includeConstVariable) {
            var types = new List<Type>();
            if (type != null) {
                types.Add(type);
            }

            return GetVariableNames(types.ToArray(), includeConstVariable);
        }

        /// <summary>
        /// A parse failure gives the type's default for value types (0 for int) and null otherwise.
        /// </summary>
        public object Convert(string value, Type type) {
            var converter = TypeDescriptor.GetConverter(type);

            try {
                return converter.ConvertFromString(value);
            }
            catch (Exception) {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
        }

        public T Convert<T>(string value) {
            var obj = Convert(value, typeof(T));
            if (obj != null) {
                return (T) obj;
            }

            return default;
        }

        /// <summary>
        /// Parses value as the runtime type of the variable's current value; a variable holding int
        /// 3 turns "7" into 7.
        /// </summary>
        public object Convert(string name, string value) {
            if (!Exist(name)) {
                Debug.LogWarning("This variable is not defined. (" + name + ")");
                return null;
            }

            // A variable still holding null has no type to convert to, so it gives null.
            return Variables[name] == null ? null : Convert(value, Variables[name].GetType());
        }

        /// <summary>
        /// Null for an unknown name or a variable holding null.
        /// </summary>
        public Type GetType(string name) {
            if (!Exist(name)) {
                Debug.LogWarning("This variable is not defined. (" + name + ")");
                return null;
            }

            return Variables[name]?.GetType();
        }

        public bool ExistLabel(string label) {
            return Labels.ContainsKey(label);
        }

        public double GetTime(string label) {
            if (!ExistLabel(label)) {
                Debug.LogWarning("This label is not defined. (" + label + ")");
                // -1 signals a missing label; Jump then does nothing.
                return -1;
            }

            return Labels[label];
        }

        /// <summary>
        /// A missing label logs a warning through GetTime and leaves the playhead where it is.
        /// </summary>
        public void Jump(string label) {
            var time = GetTime(label);
            if (time >= 0) {
                Jump(time);
            }
        }

        /// <summary>
        /// Sets _previousTime just below the target, so Execute's window (previous, now] includes
        /// programs at exactly that time; Jump(5.0) fires a Start program at 5.0. A call from a
        /// clip's Start or End re-enters Execute.
        /// </summary>
        public void Jump(double time) {
            _previousTime = time - 0.008333333767950535;
            _playableDirector.time = time;
            Execute();
        }
    }
}
