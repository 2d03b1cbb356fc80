/*
 * Restores rigidbodies to rest when the owner's resetters run. Each entry pairs a body with the
 * kinematic flag it should return to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using com.dravevik.general.reset;

namespace Code.com.dravevik.general.physics
{
    [Serializable]
    public class RigidbodyReset
    {
        public Rigidbody rigidbody;
        public bool kinematic;
    }

    public class RigidbodyResetter : AbstractResetter
    {
        public List<RigidbodyReset> rigidbodies;

        /// <summary>
        /// Fills the list only when it is null or empty, so entries edited in the Inspector are
        /// kept. Passing true also collects bodies on inactive children, recording each body's
        /// current isKinematic.
        /// </summary>
        void OnValidate()
        {
            if (rigidbodies == null || rigidbodies.Count == 0)
            {
                rigidbodies = new List<RigidbodyReset>();
                foreach (var body in GetComponentsInChildren<Rigidbody>(true))
                {
                    rigidbodies.Add(new RigidbodyReset {rigidbody = body, kinematic = body.isKinematic});
                }
            }
          
        }

        /// <summary>
        /// Zeroes linear and angular velocity, then restores the recorded kinematic flag for every
        /// entry.
        /// </summary>
        public override void DoReset()
        {
            foreach (var reset in rigidbodies)
            {
                reset.rigidbody.velocity = Vector3.zero;
                reset.rigidbody.angularVelocity = Vector3.zero;
                reset.rigidbody.isKinematic = reset.kinematic;
            }
        }
    }
}
