// Stand-in for the Spine runtime (spine-csharp's AnimationState, TrackEntry, Skeleton and
// spine-unity's SkeletonRenderer, SkeletonAnimation): no bones are posed. Every animation lasts
// 1 s of animation time; SkeletonAnimation's Update advances its tracks by
// game time times timeScale, and a track that reaches its end fires Complete (then End unless it
// loops). Skins and attachments are kept by name.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class Animation
	{
		public string Name { get; private set; }
		/// <summary>Every animation lasts 1 s of animation time.</summary>
		public float Duration { get { return 1f; } }

		public Animation(string name) { Name = name; }
	}

	public class TrackEntry
	{
		public float endTime;
		internal bool loop, ended;
		internal float delay, time;
		internal TrackEntry next;

		internal TrackEntry(string animationName, bool loop)
		{
			Animation = new Animation(animationName);
			endTime = Animation.Duration;
			this.loop = loop;
		}

		public Animation Animation { get; private set; }

		public float EndTime { get { return endTime; } set { endTime = value; } }

		public event AnimationState.StartEndDelegate End;
		public event AnimationState.CompleteDelegate Complete;

		internal void OnEnd(AnimationState state, int index) { if (End != null) End(state, index); }
		internal void OnComplete(AnimationState state, int index, int loopCount) { if (Complete != null) Complete(state, index, loopCount); }
	}

	public class AnimationState
	{
		public delegate void StartEndDelegate(AnimationState state, int trackIndex);
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		public event StartEndDelegate End;
		public event CompleteDelegate Complete;

		readonly List<TrackEntry> tracks = new List<TrackEntry>();
		internal object owner;

		public TrackEntry GetCurrent(int trackIndex)
		{
			return trackIndex < tracks.Count ? tracks[trackIndex] : null;
		}

		/// <summary>Plays the animation on the track now; the one it replaces ends.</summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			TrackEntry entry = new TrackEntry(animationName, loop);
			SetCurrent(trackIndex, entry);
			return entry;
		}

		/// <summary>
		/// Queues the animation after the track's last one, to start delay seconds after that one
		/// started (delay &lt;= 0: when it ends, plus delay).
		/// </summary>
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry entry = new TrackEntry(animationName, loop);
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null)
			{
				SetCurrent(trackIndex, entry);
				return entry;
			}
			while (last.next != null)
				last = last.next;
			entry.delay = delay <= 0f ? delay + last.endTime : delay;
			last.next = entry;
			return entry;
		}

		void SetCurrent(int index, TrackEntry entry)
		{
			while (tracks.Count <= index)
				tracks.Add(null);
			TrackEntry old = tracks[index];
			tracks[index] = entry;
			if (old != null && !old.ended)
				FireEnd(old, index);
		}

		void FireEnd(TrackEntry entry, int index)
		{
			entry.ended = true;
			entry.OnEnd(this, index);
			if (End != null)
				End(this, index);
		}

		public void Update(float delta)
		{
			for (int i = 0; i < tracks.Count; i++)
			{
				TrackEntry entry = tracks[i];
				if (entry == null)
					continue;
				float last = entry.time;
				entry.time += delta;
				if (!entry.ended && entry.endTime > 0f)
				{
					int before = (int)(last / entry.endTime), after = (int)(entry.time / entry.endTime);
					if (after > before && (entry.loop || before == 0))
					{
						entry.OnComplete(this, i, after);
						if (Complete != null)
							Complete(this, i, after);
						if (!entry.loop && tracks[i] == entry && !entry.ended)
							FireEnd(entry, i);
					}
				}
				if (tracks[i] == entry && entry.next != null && entry.time >= entry.next.delay)
				{
					TrackEntry next = entry.next;
					next.time = entry.time - next.delay;
					SetCurrent(i, next);
				}
			}
		}
	}

	public class Skin
	{
		public string Name { get; private set; }

		public Skin(string name) { Name = name; }
	}

	public class Attachment
	{
		public string Name { get; private set; }

		public Attachment(string name) { Name = name; }
	}

	public class Slot
	{
		public Attachment Attachment { get; set; }
	}

	public class Skeleton
	{
		readonly Dictionary<string, Slot> slots = new Dictionary<string, Slot>();
		internal object owner;

		public Skin Skin { get; private set; }

		/// <summary>Drawn mirrored left to right.</summary>
		public bool FlipX { get; set; }

		public void SetSkin(string skinName) { Skin = new Skin(skinName); }

		/// <summary>Shows the named attachment in the slot (null: nothing).</summary>
		public void SetAttachment(string slotName, string attachmentName)
		{
			FindSlot(slotName).Attachment = attachmentName == null ? null : new Attachment(attachmentName);
		}

		public Slot FindSlot(string slotName)
		{
			Slot slot;
			if (!slots.TryGetValue(slotName, out slot))
				slots[slotName] = slot = new Slot();
			return slot;
		}
	}
}

namespace Spine.Unity
{
	public class SkeletonRenderer : MonoBehaviour
	{
		public string initialSkinName = "default";

		Skeleton mSkeleton;

		/// <summary>Made on first use, wearing initialSkinName; a copy made by Instantiate makes its own.</summary>
		public Skeleton skeleton
		{
			get
			{
				if (mSkeleton == null || mSkeleton.owner != (object)this)
				{
					mSkeleton = new Skeleton { owner = this };
					mSkeleton.SetSkin(initialSkinName);
				}
				return mSkeleton;
			}
		}
	}

	public class SkeletonAnimation : SkeletonRenderer
	{
		public float timeScale = 1f;

		Spine.AnimationState mState;

		/// <summary>Made on first use; a copy made by Instantiate starts with a state of its own.</summary>
		public Spine.AnimationState state
		{
			get
			{
				if (mState == null || mState.owner != (object)this)
					mState = new Spine.AnimationState { owner = this };
				return mState;
			}
		}

		void Update()
		{
			state.Update(Time.deltaTime * timeScale);
		}
	}
}
