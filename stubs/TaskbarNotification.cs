// Stand-in for the package Hardcodet.NotifyIcon.Wpf, which is not served here. The program's
// files only name its namespace in using lines and call none of its members, so this file
// declares the namespace and nothing that the program uses.
namespace Hardcodet.Wpf.TaskbarNotification
{
    internal static class NamespaceStandIn
    {
    }
}
