using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using Microsoft.Win32.TaskScheduler;

namespace PCSteward
{
    /// <summary>
    /// The logon task that starts the program silently when the user signs in to Windows.
    /// </summary>
    static class TaskSchedulerWizard
    {
        /// <summary>
        /// Registers the task, or replaces one of the same name. It runs on its own thread, so a
        /// failure, such as a refused registration, is swallowed rather than ending the program.
        /// </summary>
        public static void AddToStartUp(string name, string path)
        {
            try
            {
                using (var ts = new TaskService())
                {
                    var td = ts.NewTask();
                    td.Principal.RunLevel = TaskRunLevel.Highest;
                    td.Settings.DisallowStartIfOnBatteries = false;
                    td.Settings.StopIfGoingOnBatteries = false;
                    td.Settings.ExecutionTimeLimit = TimeSpan.Zero;
                    td.Settings.Priority = ProcessPriorityClass.Normal;
                    td.RegistrationInfo.Description = "Starts PC Steward at logon";
                    td.Triggers.Add(new LogonTrigger { UserId = WindowsIdentity.GetCurrent().Name });
                    td.Actions.Add(new ExecAction(path, App.SilentStartArgument, Path.GetDirectoryName(path)));
                    ts.RootFolder.RegisterTaskDefinition(name, td);
                }
            }
            catch (Exception)
            {
            }
        }

        public static void RemoveFromStartUp(string name)
        {
            try
            {
                using (var ts = new TaskService())
                {
                    ts.RootFolder.DeleteTask(name, false);
                }
            }
            catch (Exception)
            {
            }
        }
    }

    static class SettingsWizard
    {
        public static string ProgramPath
        {
            get { return Assembly.GetEntryAssembly().Location; }
        }
    }
}
