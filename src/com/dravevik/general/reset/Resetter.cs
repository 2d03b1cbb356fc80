/*
 * Components that put a GameObject hierarchy back to a stored state when DoReset is called through
 * the shared AbstractResetter base. TransformResetter and ActiveResetter fill a serialized
 * snapshot list in OnValidate by walking the descendants depth-first. DoReset writes each stored
 * value back. CloneRestter stores nothing and destroys descendants named as clones. Snapshots are
 * taken only while the list is null or empty, so clearing it is how the current state gets
 * captured again.
 */
using UnityEngine;
using System.Collections.Generic;

namespace com.dravevik.general.reset
{
    public abstract class AbstractResetter : MonoBehaviour
    {
        public abstract void DoReset();
    }

    [System.Serializable]
    public class TransformResetPoint
    {
        public Transform transform;
        public Vector3 localPosition;
        public Quaternion localRotation;
        public Vector3 localScale;
        public TransformResetPoint(Transform tf)
        {
            transform = tf;
            localPosition = tf.localPosition;
            localRotation = tf.localRotation;
            localScale = tf.localScale;
        }
    }

    public class TransformResetter : AbstractResetter
    {
        public List<TransformResetPoint> resetPoints;
        /// <summary>
        /// When false, the root call passes first=true so the own transform is skipped; descendants
        /// are always added, since recursive calls use the default false.
        /// </summary>
        public bool includeMyTransform = true;

        private void OnValidate()
        {
            // A filled list is left alone, so editing other inspector fields never overwrites
            // stored values.
            if (resetPoints == null || resetPoints.Count == 0)
            {
                resetPoints = new List<TransformResetPoint>();
                AddTransformAndChildren(transform, !includeMyTransform);
            }
        }

        public override void DoReset()
        {
            if (resetPoints == null)
                return;
            for (int i = 0; i < resetPoints.Count; i++)
            {
                TransformResetPoint rp = resetPoints[i];
                // Unity's null check is also true for destroyed objects, so removed children are
                // skipped.
                if (rp.transform == null)
                    continue;
                Transform tf = rp.transform;
                tf.localPosition = rp.localPosition;
                tf.localRotation = rp.localRotation;
                tf.localScale = rp.localScale;
            }
        }

        private void AddTransformAndChildren(Transform tf, bool first = false)
        {
            if (!first)
                resetPoints.Add(new TransformResetPoint(tf));
            for (int i = 0; i < tf.childCount; i++)
            {
                AddTransformAndChildren(tf.GetChild(i));
            }
        }
    }

    [System.Serializable]
    public class ActiveResetPoint
    {
        public GameObject gameObject;
        public bool active;
        public ActiveResetPoint(GameObject go)
        {
            gameObject = go;
            active = gameObject.activeSelf;
        }
    }

    public class ActiveResetter : AbstractResetter
    {
        public List<ActiveResetPoint> resetPoints;

        private void OnValidate()
        {
            if (resetPoints == null || resetPoints.Count == 0)
            {
                resetPoints = new List<ActiveResetPoint>();
                // Always passes true, so this resetter's own GameObject is never recorded and
                // DoReset leaves its active flag alone.
                AddTransformAndChildren(transform, true);
            }
        }

        public override void DoReset()
        {
            if (resetPoints == null)
                return;
            for (int i = 0; i < resetPoints.Count; i++)
            {
                ActiveResetPoint rp = resetPoints[i];
                if (rp.gameObject == null)
                    continue;
                rp.gameObject.SetActive(rp.active);
            }
        }

        private void AddTransformAndChildren(Transform tf, bool first = false)
        {
            if (!first)
                resetPoints.Add(new ActiveResetPoint(tf.gameObject));
            for (int i = 0; i < tf.childCount; i++)
            {
                AddTransformAndChildren(tf.GetChild(i));
            }
        }

    }


    public class CloneRestter : AbstractResetter
    {
        public override void DoReset()
        {
            DeleteClonesInChildren(transform, true);
        }

        private void DeleteClonesInChildren(Transform tf, bool first = false)
        {
            // A name longer than seven characters that ends in "(Clone)" marks a clone. The root
            // (first) is never destroyed, and the return skips the clone's children, since they go
            // with it.
            if (!first && tf.name.Length > 7 && tf.name.Substring(tf.name.Length - 7) == "(Clone)")
            {
                DestroyImmediate(tf.gameObject);
                return;
            }


            if (tf.childCount > 0)
            {
                // Walks from the last index down because DestroyImmediate removes the child at
                // once, which would shift later siblings' indices in a forward loop.
                for (int i = tf.childCount - 1; i >= 0; i--)
                {
                    DeleteClonesInChildren(tf.GetChild(i));
                }
            }
        }
    }



}
