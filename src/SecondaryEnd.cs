/*
 * Holds the character after Secondary's grab hand-off, doing nothing until its carried-over
 * duration minus 0.2 s has passed in fixed time; then the authority returns to the main state.
 */
using EntityStates;
using UnityEngine;
using RoR2;

namespace Piccolo
{
    class SecondaryEnd : BaseSkillState
    {
        public float duration;
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.fixedAge >= this.duration - 0.2f && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
        }
    }
}
