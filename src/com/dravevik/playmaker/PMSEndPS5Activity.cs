/*
 * PlayMaker action that finishes as soon as it is entered, with no other effect.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;

namespace com.dravevik.playmaker
{
    public class PMSEndPS5Activity : FsmStateAction
    {
        public override void OnEnter()
        {
            Finish();
        }
    }
}
