/*
 * Runs an action once on AutoCAD's next Idle event, swallowing any exception it throws. Each
 * instance subscribes its own handler and removes it on the first call. While a handler is
 * running, OnNextIdle runs a new action at once instead of waiting.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace AcSweeper.Core
{
    internal class IdleAction
    {
        #region Private Fields

        private Action action;
        private static bool active = false;

        #endregion Private Fields

        private IdleAction(Action action)
        {
            // A null action yields an instance that never subscribes, so nothing runs.
            if (action != null)
            {
                this.action = action;
                Application.Idle += idle;
            }
        }
        public static void OnNextIdle(Action action)
        {
            // For example, an action scheduled from inside another idle action runs synchronously
            // here.
            if (active)
            {
                TryInvoke(action);
            }
            else
            {
                new IdleAction(action);
            }
        }

        private static void TryInvoke(Action action)
        {
            try
            {
                action();
            }
            catch (System.Exception)
            { }
        }

        private void idle(object sender, EventArgs e)
        {
            active = true;
            try
            {
                // Unsubscribing first keeps this handler from firing on later idle events.
                Application.Idle -= idle;

                if (action != null)
                {
                    TryInvoke(action);
                    action = null;
                }
            }
            finally { active = false; }
        }
    }
}
