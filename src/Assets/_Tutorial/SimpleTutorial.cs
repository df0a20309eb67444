/*
 * Finishes the tutorial as soon as its message popup is closed, after the base close handling has
 * run.
 */
using Assets._Manager;
using UnityEngine;
namespace Assets._Tutorial
{
    public class SimpleTutorial : Tutorial
    {
        public SimpleTutorial()
        {

        }

        protected override void PostOnTutMsgClose(bool b)
        {
            base.PostOnTutMsgClose(b);
            OnTutorialFinish();
        }
    }
}
