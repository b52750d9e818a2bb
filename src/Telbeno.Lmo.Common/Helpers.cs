using System;
using System.Diagnostics;
using Telbeno.Lmo.Logger;

namespace Telbeno.Lmo.Common
{
    /// <summary>
    /// Functions of the programs running beside the add-in
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// The running processes of the program, none when they cannot be listed
        /// </summary>
        public static Process[] GetProcessesByName(string processName)
        {
            try
            {
                return Process.GetProcessesByName(processName);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
                return new Process[0];
            }
        }
    }
}
