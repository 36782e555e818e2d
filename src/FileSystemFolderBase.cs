/*
 * Adds directory watching to a task folder: InitializeWatcher watches a directory and sends its
 * create, delete and change notifications to the subclass's OnFolderChanges. CreateWatcher only
 * builds a watcher, with no handlers attached and event raising left off.
 */
using System;
using System.IO;

namespace Sage.UI.AppShell
{
	public abstract class FileSystemFolderBase : TaskFolderBase
	{
		private FileSystemWatcher _watcher = null;

      
        protected abstract void OnFolderChanges(object sender, FileSystemEventArgs arguments);
        protected virtual void InitializeWatcher(string folder)
        {
            _watcher = new FileSystemWatcher(folder);
            _watcher.Created += new FileSystemEventHandler(OnFolderChanges);
            _watcher.Deleted += new FileSystemEventHandler(OnFolderChanges);
            _watcher.Changed += new FileSystemEventHandler(OnFolderChanges);
            // Handlers are attached before raising is switched on, so no notification arrives
            // before they are in place.
            _watcher.EnableRaisingEvents = true;
        }

        protected void CreateWatcher(string folder)
        {
            _watcher = new FileSystemWatcher(folder);
        }


		protected FileSystemWatcher FileSystemWatcher
		{
            get 
            {
                // Throws instead of returning null until InitializeWatcher or CreateWatcher has
                // run.
                if (_watcher == null)
                    throw new InvalidOperationException(Strings.FileSystemWatcherObjectIsNull);
                return _watcher; 
            }
		}
	}
}
