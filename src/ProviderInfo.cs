/*
 * Holds one task provider's folder name, resolved directory path and sort category. All three are
 * fixed at construction and exposed only through read-only properties.
 */
namespace Sage.UI.AppShell
{
    public class ProviderInfo
    {
        private string _folderName;
        private string _path;
        private string _sortCategory;

        public ProviderInfo(string folderName, string path, string sortCategory)
        {
            _folderName = folderName;
            _path = path;
            _sortCategory = sortCategory;
        }


        public string FolderName
        {
            get { return _folderName; }
        }
        
        public string Path
        {
            get { return _path; }
        }
     
        public string SortCategory
        {
            get { return _sortCategory; }
        }
    }
}
