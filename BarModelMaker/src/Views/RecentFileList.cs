using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace BarModelMaker.Views
{
    /// <summary>
    /// The recently used files, newest first, as a submenu of the File menu; kept across runs.
    /// </summary>
    public class RecentFileList : MenuItem
    {
        private const int MAX_FILES = 10;
        private const string RECENT_FILES_FILE = "RecentFiles.txt";
        private List<string> m_files;

        public RecentFileList()
        {
            Header = "_Recent Files";
            m_files = ApplicationOptions.ReadLines(RECENT_FILES_FILE);
            UpdateItems();
        }

        /// <summary>
        /// Raised with the path of the file chosen.
        /// </summary>
        public event Action<string> FileSelected;

        public void InsertFile(string path)
        {
            m_files.Remove(path);
            m_files.Insert(0, path);
            if (m_files.Count > MAX_FILES)
            {
                m_files.RemoveAt(MAX_FILES);
            }
            Save();
        }

        public void RemoveFile(string path)
        {
            m_files.Remove(path);
            Save();
        }

        private void Save()
        {
            ApplicationOptions.WriteLines(RECENT_FILES_FILE, m_files);
            UpdateItems();
        }

        private void UpdateItems()
        {
            Items.Clear();
            foreach (string path in m_files)
            {
                // A TextBlock header keeps underscores in paths from being read as access keys.
                var item = new MenuItem { Header = new TextBlock { Text = path } };
                item.Click += (sender, e) => FileSelected?.Invoke(path);
                Items.Add(item);
            }
            IsEnabled = m_files.Count > 0;
        }
    }
}
