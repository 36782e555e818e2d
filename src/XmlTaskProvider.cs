/*
 * Reads the task providers listed in local-machine configuration, decrypts every .acx file in each
 * provider's directory and builds task elements from its TaskSource XML. Each provider's elements
 * are gathered in a scratch collection. They are then wrapped in a TaskProviderFolder named after
 * the provider, or added straight to the top level when that name matches the application's Name.
 * Tasks stays empty until Iniitialize runs.
 */
using System;
using System.IO;
using System.Security;
using System.Xml;
using System.Security.Cryptography;
using Sage.Activation;

namespace Sage.UI.AppShell
{
    public class XmlTaskProvider: ITaskProvider
    {
        #region Members
        private IAppShell _appshell;
        /// <summary>
        /// The top-level result exposed by Tasks; it only grows as providers load.
        /// </summary>
        private TaskElements _taskElements = new TaskElements();
        /// <summary>
        /// Scratch collection reused for each provider: cleared before the provider's files are
        /// read, then consumed by AddProviderTaskElement.
        /// </summary>
        private TaskElements _temporaryTaskElements = new TaskElements();
        enum EncryptionAction {Encrypt, Decrypt}
        #endregion

        #region ITaskProvider Members
        public void Iniitialize(IAppShell appshell)
        {            
            _appshell = appshell;
            LoadTasks();
        }


        public ITaskElements Tasks
        {
            get { return _taskElements; }
        } 
  
        #endregion
        
        #region Private Helpers
        
        private string ApplicationExtensionsFolder
        {
            get 
            { 
                // Example: a VersionIndependentConfigPath of Cfg gives Cfg\Extensions.
                return string.Format(@"{0}\Extensions", (string)_appshell.ApplicationInfo.GetPropertyValue("VersionIndependentConfigPath"));
            }
        }

        private void LoadTasks()
        {
            foreach (ProviderInfo providerInfo in Providers)
            {
                LoadTasksFromProvider(providerInfo);
            }
        }

        private void LoadTasksFromProvider(ProviderInfo provider)
        {
            // A provider whose directory does not exist adds nothing, not even an empty folder.
            if (Directory.Exists(provider.Path))
            {
                IStatusBar statusBar = _appshell.StatusBar;
                string oldStatus = statusBar.Text;

                bool displayProgress = false;
                string[] fileList = Directory.GetFiles(provider.Path, "*.acx");
                // Progress is shown only for three or more files; smaller providers never touch
                // the status bar.
                if (fileList.Length > 2)
                {
                    displayProgress = true;
                    string status = string.Format(Strings.UpdatingFormat, _appshell.ApplicationInfo.GetPropertyValue("CatalogName"));
                    statusBar.ShowProgress(status, 0, fileList.Length, 0, 1);
                }

                _temporaryTaskElements.Clear();
                // Files load independently. An exception is logged with the file and provider path
                // and the loop continues. Elements added before the failure in that file stay in
                // the scratch collection.
                foreach (string fileName in fileList)
                {
                    try
                    {
                        LoadTaskElementsFromFile(fileName);
                    }
                    catch (Exception e)
                    {
                        string errorMessage = string.Format(Strings.ErrorOccuredLoadingFileFoundProviderFolderFormat, fileName, provider.Path, e.Message);
                        Sage.Diagnostics.EventLogger.WriteMessage("Xml Task Provider", errorMessage, Sage.Diagnostics.MessageType.Error);
                    }

                    if (displayProgress)
                        statusBar.IncrementProgress();
                }

                // The saved status text is restored only when progress was shown.
                if (displayProgress)
                    statusBar.Text = oldStatus;

                AddProviderTaskElement(provider.FolderName);
            }
        }

        private void AddProviderTaskElement(string folderName)
        {
            if (folderName != (string)_appshell.ApplicationInfo.GetPropertyValue("Name"))
            {
                // The folder copies the scratch elements in its constructor, so clearing them for
                // the next provider leaves this folder intact.
                TaskProviderFolder newFolder = new TaskProviderFolder(folderName, _temporaryTaskElements);
                newFolder.Initialize(_appshell);
                _taskElements.Add(newFolder);
            }
            else
            {
                foreach (ITaskElement taskElement in _temporaryTaskElements)
                {
                    _taskElements.Add(taskElement);
                }
            }
        }

        private ProviderInfo[] Providers
        {
            get 
            { 
                ProviderInfo[] providers = null;

                // Each key in the TaskProviders sets becomes a folder name, and each value,
                // resolved by PathRegistrar, becomes the directory.
                Sage.Configuration.IKeyedValues extensionsInfo = Sage.Configuration.DataRegistry.CreateKeyedValueSet(Sage.Configuration.DataScope.LocalMachine, ApplicationExtensionsFolder, "Extensions");
 
                Sage.Configuration.IKeyValueSet[] providerInfo = extensionsInfo.GetAllKeyValueSets("TaskProviders");
                if (providerInfo.Length > 0)
                {
                    providers = new ProviderInfo[providerInfo.Length];
                    for (int i = 0; i < providerInfo.Length; i++ )
                    {
                        string sortCategory = string.Empty;
                        // A provider with no TaskCategories entry gets an empty sort category.
                        if (extensionsInfo.Contains("TaskCategories", providerInfo[i].Key))
                        {
                            sortCategory = extensionsInfo.GetValue("TaskCategories", providerInfo[i].Key);
                        }

                        providers[i] = new ProviderInfo(providerInfo[i].Key, Sage.Configuration.PathRegistrar.ResolveUrl(providerInfo[i].Value), sortCategory);
                    }
                }
                else
                {
                    // With no configured providers, an empty array is returned and LoadTasks does
                    // nothing.
                    providers = new ProviderInfo[0];
                }

                return providers;
            }
        }

        /// <summary>
        /// Uses only the TaskElement children of the first TaskSource element. Entries marked
        /// NoAutoLoad or lacking a TaskInfo child are skipped, and folders hidden by their own
        /// policies are dropped.
        /// </summary>
        private void LoadTaskElementsFromFile(string taskFile)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(GetTaskStream(taskFile));

            XmlNode taskSource = xmlDoc.SelectSingleNode("//TaskSource");
            if (taskSource != null)
            {
                foreach (XmlNode taskElementNode in taskSource.SelectNodes("child::TaskElement"))
                {
                    if (taskElementNode.Attributes.GetNamedItem("NoAutoLoad") == null)
                    {
                        ITaskElement taskElement = (ITaskElement)TypeFactory.CreateObject(taskElementNode);
                        XmlNode taskInfoNode = taskElementNode.SelectSingleNode("child::TaskInfo");
                        if (taskInfoNode != null)
                        {
                            taskElement.InitializeFromXml(_appshell, taskInfoNode.OuterXml);

                            ITaskFolder folderRefernce = taskElement as ITaskFolder;
                            if (folderRefernce == null || folderRefernce.Visible)
                                _temporaryTaskElements.Add(taskElement);
                        }
                    }
                }
            }
        }
                
        /// <summary>
        /// Reads the whole file, decrypts it and wraps the plaintext in a memory stream for
        /// XmlDocument.Load. Bytes that do not decrypt cleanly throw a CryptographicException,
        /// which LoadTasksFromProvider logs.
        /// </summary>
        public static Stream GetTaskStream(string taskFile)
        {
            byte[] fileBytes = ReadBytes(taskFile);
            fileBytes = Crypto(fileBytes, EncryptionAction.Decrypt);
            return new MemoryStream(fileBytes, 0, fileBytes.Length);
        }

        private static byte[] ReadBytes(string path)
        {
            byte[] data = null;
            FileStream fstream = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fstream);
            data = br.ReadBytes((int)fstream.Length);
            br.Close(); fstream.Close();
            return data;
        }

        private static byte[] Crypto(byte[] data, EncryptionAction action)
        {
            byte[] ret = null;

            // Warning: Hard coded values...

            byte[] Key = new byte[]
			    {
				    0x01 ,
				    0x23 ,
				    0x45 ,
				    0x67 ,
				    0x89 ,
				    0xAB ,
				    0xCD ,
				    0xEF };
            byte[] IV = new byte[]
            {
                0x12, 
                0x34, 
                0x56, 
                0x78, 
                0x90, 
                0xAB, 
                0xCD, 
                0xEF} ;

            // DES with the key and IV above, in the provider's default CBC mode with PKCS7
            // padding. The same pair is used in both directions, so output from Encrypt decrypts
            // here.
            DESCryptoServiceProvider p = new DESCryptoServiceProvider();
            if (action == EncryptionAction.Encrypt)
            {
                ret = p.CreateEncryptor(Key, IV).TransformFinalBlock(
                    data, 0, data.Length);
            }
            else
            {
                ret = p.CreateDecryptor(Key, IV).TransformFinalBlock(
                    data, 0, data.Length);
            }
            return ret;
        }
        #endregion
    }
}
