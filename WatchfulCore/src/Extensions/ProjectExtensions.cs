/*
 * Extension helpers that run an action on a Project only when it is non-null; a null project skips
 * the call entirely.
 */
using WatchfulModels;
using System;
using System.Threading.Tasks;

namespace WatchfulCore.Extensions
{      
  public static class ProjectExtensions
    {
        public static void DoIfNotNull(this Project project,Action<Project> action)
        {
            if(project==null)
            {
                return;
            }

            action(project);
        }

        /// <summary>
        /// Exceptions from the awaited action propagate to the caller, and a null project gives an
        /// already-completed task.
        /// </summary>
        public static async Task DoIfNotNullAsync(this Project project, Func<Project, Task> action)
        {
            if (project == null)
            {
                return;
            }

            await action(project);
     }
    }
}
