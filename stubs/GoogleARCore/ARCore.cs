// Stand-in for the ARCore SDK's session status and Android permission API (GoogleARCore), written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace GoogleARCore
{
    public enum SessionStatus
    {
        None,
        Initializing,
        Tracking,
        LostTracking,
        NotTracking,
        FatalError,
        ErrorApkNotAvailable,
        ErrorPermissionNotGranted,
        ErrorSessionConfigurationNotSupported,
    }

    /// <summary>
    /// The AR session; the player sets Status from its `tracking on/off` command.
    /// </summary>
    public static class Session
    {
        public static SessionStatus Status { get; set; } = SessionStatus.None;
    }

    public struct AndroidPermissionsRequestResult
    {
        public AndroidPermissionsRequestResult(string[] permissionNames, bool[] grantResults)
        {
            PermissionNames = permissionNames;
            GrantResults = grantResults;
        }

        public string[] PermissionNames { get; private set; }
        public bool[] GrantResults { get; private set; }

        public bool IsAllGranted
        {
            get
            {
                if (PermissionNames == null || GrantResults == null || GrantResults.Length < PermissionNames.Length) return false;
                foreach (bool granted in GrantResults)
                {
                    if (!granted) return false;
                }
                return true;
            }
        }
    }

    /// <summary>
    /// A task that completes later on the main thread; ThenAction callbacks run with its result.
    /// </summary>
    public class AsyncTask<T>
    {
        private readonly List<Action<T>> actions = new List<Action<T>>();

        // Result holds the pending value until the task completes.
        internal AsyncTask(T pendingResult)
        {
            Result = pendingResult;
        }

        public bool IsComplete { get; private set; }
        public T Result { get; private set; }

        public AsyncTask<T> ThenAction(Action<T> action)
        {
            if (IsComplete)
                action(Result);
            else
                actions.Add(action);
            return this;
        }

        internal void Complete(T result)
        {
            if (IsComplete) return;
            Result = result;
            IsComplete = true;
            foreach (Action<T> action in actions.ToArray())
                action(result);
            actions.Clear();
        }
    }

    /// <summary>
    /// The phone's runtime permissions. RequestPermission shows the permission dialog; the player's
    /// `permission allow|deny` answers it through Answer. Dialogs asked while one is open wait their turn.
    /// </summary>
    public static class AndroidPermissionsManager
    {
        private class Dialog
        {
            public string permission;
            public AsyncTask<AndroidPermissionsRequestResult> task;
        }

        private static readonly object sync = new object();
        private static HashSet<string> granted;
        private static readonly Queue<Dialog> dialogs = new Queue<Dialog>();

        // The phone keeps what was allowed between launches: permissions.txt in persistentDataPath.
        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "permissions.txt"); } }

        private static HashSet<string> Granted
        {
            get
            {
                if (granted == null) granted = File.Exists(FilePath) ? new HashSet<string>(File.ReadAllLines(FilePath)) : new HashSet<string>();
                return granted;
            }
        }

        /// <summary>True while the permission dialog is on screen.</summary>
        public static bool IsDialogOpen
        {
            get { lock (sync) return dialogs.Count > 0; }
        }

        public static bool IsPermissionGranted(string permissionName)
        {
            lock (sync) return Granted.Contains(permissionName);
        }

        public static AsyncTask<AndroidPermissionsRequestResult> RequestPermission(string permissionName)
        {
            var task = new AsyncTask<AndroidPermissionsRequestResult>(
                new AndroidPermissionsRequestResult(new[] { permissionName }, new bool[0]));
            lock (sync)
            {
                // An allowed permission shows no dialog; the answer still comes back later.
                if (Granted.Contains(permissionName))
                {
                    Engine.Post(() => task.Complete(new AndroidPermissionsRequestResult(new[] { permissionName }, new[] { true })));
                    return task;
                }
                dialogs.Enqueue(new Dialog { permission = permissionName, task = task });
                if (dialogs.Count == 1) ShowDialog(permissionName);
            }
            return task;
        }

        /// <summary>
        /// The user's answer to the open dialog: records it and runs the request's callbacks on the main
        /// thread at the next frame. False when no dialog is open.
        /// </summary>
        public static bool Answer(bool allow)
        {
            Dialog dialog;
            lock (sync)
            {
                if (dialogs.Count == 0) return false;
                dialog = dialogs.Dequeue();
                if (allow) Granted.Add(dialog.permission);
                else Granted.Remove(dialog.permission);
                File.WriteAllLines(FilePath, Granted);
                if (dialogs.Count > 0) ShowDialog(dialogs.Peek().permission);
            }
            var result = new AndroidPermissionsRequestResult(new[] { dialog.permission }, new[] { allow });
            Engine.Post(() => dialog.task.Complete(result));
            return true;
        }

        private static void ShowDialog(string permissionName)
        {
            Engine.Print("phone: permission dialog " + permissionName + " — allow or deny?");
        }
    }
}
