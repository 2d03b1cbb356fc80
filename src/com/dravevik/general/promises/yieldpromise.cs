/*
 * Lets a Unity coroutine yield until a promise resolves: Unity polls keepWaiting, which turns
 * false once the promise's Done callback runs.
 */
using System;
using com.dravevik.general.promises;
using UnityEngine;

namespace com.dravevik.general.promises
{
    public class YieldPromise : CustomYieldInstruction
    {
        public override bool keepWaiting => _keepWaiting;

        private bool _keepWaiting = true;

        public YieldPromise(IPromise<UnityEngine.Object> promise)
        {
            promise.Done(() => { _keepWaiting = false; });
        }
    }
}
