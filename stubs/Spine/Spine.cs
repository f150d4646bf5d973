// Stand-in for the Spine runtime (Spine, Spine.Unity): keeps bones, slots, attachments and track animations; not the vendor's code.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Bone
    {
        public readonly string Name;
        public float X { get; set; }
        public float Y { get; set; }

        public Bone(string name) { Name = name; }
    }

    public class Slot
    {
        public readonly string Name;
        // host side, not the SDK's API: name of the attachment set with Skeleton.SetAttachment (null = none).
        public string AttachmentName;

        public Slot(string name) { Name = name; }
    }

    /// <summary>
    /// No skeleton data is loaded here, so a bone or slot is made the first time it is named and kept after that.
    /// </summary>
    public class Skeleton
    {
        readonly Dictionary<string, Bone> bones = new Dictionary<string, Bone>();
        readonly Dictionary<string, Slot> slots = new Dictionary<string, Slot>();

        public Bone FindBone(string boneName)
        {
            Bone b;
            if (!bones.TryGetValue(boneName, out b)) { b = new Bone(boneName); bones[boneName] = b; }
            return b;
        }

        public Slot FindSlot(string slotName)
        {
            Slot s;
            if (!slots.TryGetValue(slotName, out s)) { s = new Slot(slotName); slots[slotName] = s; }
            return s;
        }

        public void SetAttachment(string slotName, string attachmentName)
        {
            FindSlot(slotName).AttachmentName = attachmentName;
        }
    }

    public class AnimationState
    {
        // host side, not the SDK's API: the animation last set on each track and whether it loops.
        public readonly Dictionary<int, string> Tracks = new Dictionary<int, string>();
        public readonly Dictionary<int, bool> Loops = new Dictionary<int, bool>();

        public void SetAnimation(int trackIndex, string animationName, bool loop)
        {
            Tracks[trackIndex] = animationName;
            Loops[trackIndex] = loop;
        }

        // host side, not the SDK's API: the animation on a track, or null.
        public string GetAnimation(int trackIndex)
        {
            string name;
            return Tracks.TryGetValue(trackIndex, out name) ? name : null;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        public Skeleton skeleton = new Skeleton();
        readonly Dictionary<Slot, Material> customSlotMaterials = new Dictionary<Slot, Material>();

        public Skeleton Skeleton { get { return skeleton; } }
        public Dictionary<Slot, Material> CustomSlotMaterials { get { return customSlotMaterials; } }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
    }

    public class SkeletonAnimator : SkeletonRenderer
    {
    }

    public class SkeletonGraphic : MonoBehaviour
    {
        readonly Spine.AnimationState animationState = new Spine.AnimationState();

        public Spine.AnimationState AnimationState { get { return animationState; } }
    }
}
