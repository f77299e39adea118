using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RenviRen.Simulation;
using Signals_Basic;
using Signals_Basic.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The program's main window with the demo box Lodelo, started as Simulation › New does.
    /// </summary>
    static class Box
    {
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        public static Main NewMain()
        {
            Main main = new Main();
            main.CreateControl();
            return main;
        }

        /// <summary>
        /// Starts a new simulation in a new main window, without the random delays, failures,
        /// works and greasing, so that trains keep to the timetable.
        /// </summary>
        public static Main NewGame()
        {
            Settings.Default.DelaysUsed = false;
            Settings.Default.Irregularities = 0;
            Settings.Default.EngineeringWorks = 0;
            Settings.Default.SwitchGreasing = 0;
            Main main = NewMain();
            main.InitNew();
            return main;
        }

        public static Sim SimOf(Main main)
        {
            return (Sim)typeof(Main).GetField("sim", Private).GetValue(main);
        }

        public static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, Private).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, Private).SetValue(target, value);
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, Private).Invoke(target, args);
        }

        /// <summary>
        /// Lets the window's timers run until the condition holds, for at most the given
        /// simulated minutes; true when the condition came.
        /// </summary>
        public static bool RunUntil(Sim sim, double minutes, Func<bool> condition)
        {
            DateTime end = sim.timer.Now.AddMinutes(minutes);
            while (!condition())
            {
                if (sim.timer.Now > end)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
            return true;
        }

        public static void Close(Main main)
        {
            Sim sim = SimOf(main);
            if (sim != null)
                sim.Unload();
            main.Dispose();
        }
    }
}
