// Stand-in for the PlayMaker FSM runtime (HutongGames.PlayMaker.Actions): the stock transform actions src reads.
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    // Reads the target's world position into a vector and/or its components.
    [ActionCategory(ActionCategory.Transform)]
    public class GetPosition : FsmStateAction
    {
        [RequiredField] public FsmOwnerDefault gameObject;
        [UIHint(UIHint.Variable)] public FsmVector3 vector;
        [UIHint(UIHint.Variable)] public FsmFloat x;
        [UIHint(UIHint.Variable)] public FsmFloat y;
        [UIHint(UIHint.Variable)] public FsmFloat z;
        public bool everyFrame;

        public override void Reset()
        {
            gameObject = null;
            vector = null;
            x = null;
            y = null;
            z = null;
            everyFrame = false;
        }

        public override void OnEnter()
        {
            DoGetPosition();
            if (!everyFrame) Finish();
        }

        public override void OnUpdate() => DoGetPosition();

        private void DoGetPosition()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go == null) return;
            // Always reads the world position in this stub. PlayMaker's GetPosition also has a
            // space option that can read the local position instead.
            Vector3 p = go.transform.position;
            if (vector != null) vector.Value = p;
            if (x != null) x.Value = p.x;
            if (y != null) y.Value = p.y;
            if (z != null) z.Value = p.z;
        }
    }

    // Sets the target's world rotation: from quaternion or euler vector (else the current one), then
    // each angle that is set overrides its axis.
    [ActionCategory(ActionCategory.Transform)]
    public class SetRotation : FsmStateAction
    {
        [RequiredField] public FsmOwnerDefault gameObject;
        [UIHint(UIHint.Variable)] public FsmQuaternion quaternion;
        [UIHint(UIHint.Variable)] public FsmVector3 vector;
        public FsmFloat xAngle;
        public FsmFloat yAngle;
        public FsmFloat zAngle;
        public bool everyFrame;
        public bool lateUpdate;

        public override void Reset()
        {
            gameObject = null;
            quaternion = null;
            vector = null;
            xAngle = null;
            yAngle = null;
            zAngle = null;
            everyFrame = false;
            lateUpdate = false;
        }

        public override void OnPreprocess()
        {
            if (lateUpdate) Fsm.HandleLateUpdate = true;
        }

        public override void OnEnter()
        {
            if (!everyFrame && !lateUpdate)
            {
                DoSetRotation();
                Finish();
            }
        }

        public override void OnUpdate()
        {
            if (!lateUpdate) DoSetRotation();
        }

        public override void OnLateUpdate()
        {
            if (!lateUpdate) return;
            DoSetRotation();
            if (!everyFrame) Finish();
        }

        private static bool IsSet(NamedVariable v) => v != null && !v.IsNone;

        private void DoSetRotation()
        {
            GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (go == null) return;
            Vector3 euler = IsSet(quaternion) ? quaternion.Value.eulerAngles
                : IsSet(vector) ? vector.Value
                : go.transform.eulerAngles;
            if (IsSet(xAngle)) euler.x = xAngle.Value;
            if (IsSet(yAngle)) euler.y = yAngle.Value;
            if (IsSet(zAngle)) euler.z = zAngle.Value;
            // Always sets the world rotation in this stub. PlayMaker's SetRotation has a space
            // option that can set the local rotation instead.
            go.transform.eulerAngles = euler;
        }
    }
}
