using System.Diagnostics;
using System.Linq;

/// <summary>
/// Native helpers of the desktop build: the names of the running processes, for crash reports.
/// </summary>
public static class FunctionToDll
{
    public static string GetAllProcesses()
    {
        return string.Join(",", Process.GetProcesses().Select(p => p.ProcessName).Distinct());
    }
}
