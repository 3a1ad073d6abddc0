// Stand-in for the Spine runtime (Spine, Spine.Unity): a skeleton plays named animations on tracks
// in game time, each lasting one second at time scale 1, and raises Start and Complete as the real
// one does (Complete also at the end of every cycle of a looping animation). There is no art.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public string Name { get; private set; }

        internal Animation(string name)
        {
            Name = name;
        }
    }

    public class TrackEntry
    {
        /// <summary>
        /// Every animation lasts one second here, whereas the real runtime takes the length from
        /// the skeleton's animation data.
        /// </summary>
        internal float Duration = 1f;
        internal float Time;
        internal bool Loop;
        internal bool Notified;

        public Animation Animation { get; internal set; }

        public bool IsComplete
        {
            get { return Time >= Duration; }
        }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate Complete;

        public float TimeScale { get; set; } = 1;

        private readonly Dictionary<int, TrackEntry> mCurrent = new Dictionary<int, TrackEntry>();
        private readonly Dictionary<int, Queue<TrackEntry>> mQueued = new Dictionary<int, Queue<TrackEntry>>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Queue(trackIndex).Clear();
            // Any name is accepted here, while the real SetAnimation throws an ArgumentException
            // when the skeleton has no animation of that name.
            TrackEntry entry = new TrackEntry() { Animation = new Animation(animationName), Loop = loop };
            mCurrent[trackIndex] = entry;
            Start?.Invoke(entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry current;
            if (!mCurrent.TryGetValue(trackIndex, out current) || current == null)
            {
                return SetAnimation(trackIndex, animationName, loop);
            }
            TrackEntry entry = new TrackEntry() { Animation = new Animation(animationName), Loop = loop };
            // The delay argument is ignored: a queued entry starts only after the current one
            // completes, whereas the real runtime uses the delay to time its start.
            Queue(trackIndex).Enqueue(entry);
            return entry;
        }

        /// <summary>
        /// An empty animation that ends at once, so what is added after it plays next.
        /// </summary>
        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            Queue(trackIndex).Clear();
            // The mix duration is ignored, so nothing is blended out as in the real runtime.
            TrackEntry entry = new TrackEntry() { Animation = new Animation("<empty>"), Duration = 0 };
            mCurrent[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry entry;
            mCurrent.TryGetValue(trackIndex, out entry);
            return entry;
        }

        private Queue<TrackEntry> Queue(int trackIndex)
        {
            Queue<TrackEntry> queue;
            if (!mQueued.TryGetValue(trackIndex, out queue))
            {
                queue = new Queue<TrackEntry>();
                mQueued[trackIndex] = queue;
            }
            return queue;
        }

        /// <summary>
        /// Advances every track; a finished animation raises Complete, then loops or hands over to
        /// the next queued one.
        /// </summary>
        internal void Update(float deltaTime)
        {
            foreach (int track in new List<int>(mCurrent.Keys))
            {
                TrackEntry entry = mCurrent[track];
                if (entry == null)
                {
                    continue;
                }
                entry.Time += deltaTime * TimeScale;
                if (!entry.IsComplete)
                {
                    continue;
                }
                if (!entry.Notified)
                {
                    entry.Notified = true;
                    Complete?.Invoke(entry);
                    if (mCurrent.TryGetValue(track, out TrackEntry now) && now != entry)
                    {
                        continue;
                    }
                }
                if (Queue(track).Count > 0)
                {
                    TrackEntry next = Queue(track).Dequeue();
                    mCurrent[track] = next;
                    Start?.Invoke(next);
                }
                else if (entry.Loop)
                {
                    entry.Time = 0;
                    entry.Notified = false;
                }
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
        public float timeScale = 1;

        public Spine.AnimationState AnimationState { get; } = new Spine.AnimationState();

        private void Update()
        {
            AnimationState.Update(Time.deltaTime * timeScale);
        }
    }
}
