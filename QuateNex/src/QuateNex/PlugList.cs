/*
 * Keeps the list of loaded plugins and drives their life cycle. Load scans the Plugins folder next
 * to the executable and creates an instance of every type that implements one of the requested
 * interfaces. It hands IPlugBI plugins the shared host and appends the resulting PlugItems to the
 * list. InitAll must then pick the single database plugin before it calls Init on each IPlugBI
 * plugin and broadcasts PostInitAll. Executes routes commands to matching plugins, and TermAll
 * calls Term on each. Failures come out as a PlugListException wrapping the original error, except
 * that Executes lets ApplicationException through unwrapped.
 */
using DalleRex.CommonLib;
using DalleRex.PlugIn;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace QuateNex
{
    public class PlugList : System.Collections.CollectionBase
    {
        /// <summary>
        /// Raised during loading with the file name (without folder) of the DLL a plugin instance
        /// was just created from, once per instance, before the instance is stored.
        /// </summary>
        public delegate void Loading(string strPlug);
        public event Loading OnLoad;

        public PlugList()
        {
        }

        public void Add(PlugItem aobjItem)
        {
            base.List.Add(aobjItem);
        }

        /// <summary>
        /// Indexes outside 0..Count-1 raise IndexOutOfRangeException rather than the
        /// ArgumentOutOfRangeException the base list would give.
        /// </summary>
        public void Remove(int aintIndex)
        {
            if (aintIndex > Count - 1 || aintIndex < 0)
                throw new IndexOutOfRangeException();
            else
                base.List.RemoveAt(aintIndex);
        }

        /// <summary>
        /// Two items count as the same when their ToString values are equal, so duplicates are
        /// detected by text rather than by reference; the first match ends the scan.
        /// </summary>
        public static bool Exists(ArrayList alPlugIns, PlugItem a_objPlugItem)
        {
            bool returnValue = false;
            foreach (PlugItem currPlugItem in alPlugIns)
            {
                if (currPlugItem.ToString() == a_objPlugItem.ToString())
                {
                    returnValue = true;
                    break;
                }
            }
            return returnValue;
        }

        public PlugItem Item(int aintIndex)
        {
            return (PlugItem)List[aintIndex];
        }

        /// <summary>
        /// Loads plugins for the three plugin interfaces and appends them without clearing the list
        /// first; returns false, adding nothing, when no plugin instance was created.
        /// </summary>
        public bool Load()
        {
            object[] aryItem;  //Returned Items

            aryItem = Load(new string[] { "DalleRex.PlugIn.IPlugBI", 
                    "DalleRex.PlugIn.IPlugInReporting",
                    "DalleRex.PlugIn.IPlugInFileFormat"});

            if (aryItem != null)
            {
                // Add the items to List
                foreach (PlugItem i in aryItem)
                    Add(i);
            }
            return (!(aryItem == null));
        }

        public object[] Load(string strInterface)
        {
            return (Load(new string[] { strInterface }));
        }


        /// <summary>
        /// Returns the found PlugItems, or null when no type in any DLL could be instantiated, and
        /// also stores their instances in DerivedSite.M_PlugIns (null in that same case).
        /// </summary>
        public object[] Load(string[] arInterface)
        {
            bool bLoaded = false;   //True if CreateInstance has been called successfully once or more (plugin loaded successfully)
            ArrayList alDLLFile = new ArrayList();      //Enumerated DLL files in the "Plugins" directory
            string strDir = "<null>";                   //Directory Name
            ArrayList alPlugItems = new ArrayList();

            try
            {
                try
                {
                    strDir = Path.Combine(Application.StartupPath, "Plugins");
                    // Only the top level of the Plugins folder is searched; a missing folder ends
                    // up as a PlugListException with the folder in the message.
                    alDLLFile = new ArrayList(Directory.GetFileSystemEntries(strDir, "*.dll"));
                    // remove the assemblies that are not plugin from list. 
                    Hashtable ht = new Hashtable();
                    string dllpath;
                    // Shared libraries in the same folder are excluded by exact, case-sensitive
                    // string match on the full path, so these keys must match the form
                    // GetFileSystemEntries returns for strDir plus a backslash and the file name.
                    dllpath = strDir + "\\CommonData.dll";
                    ht.Add(dllpath, dllpath);
                    dllpath = strDir + "\\CommonLib.dll";
                    ht.Add(dllpath, dllpath);
                    dllpath = strDir + "\\DataBaseLibrary.dll";
                    ht.Add(dllpath, dllpath);
                    dllpath = strDir + "\\MobileSync.dll";
                    ht.Add(dllpath, dllpath);
                    dllpath = strDir + "\\PlugIn.dll";
                    ht.Add(dllpath, dllpath);

                    // Iterates over a copy so entries can be removed from alDLLFile during the
                    // loop.
                    foreach (string strfile in alDLLFile.ToArray())
                    {
                        if (ht.ContainsKey(strfile))
                        {
                            alDLLFile.Remove(strfile);
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new PlugListException("failed to get the directory entries from " + strDir, ex);
                }

                foreach (string strDLLFile in alDLLFile)
                {
                    try
                    {
                        System.IO.FileInfo oFi = new FileInfo(strDLLFile);
                        Assembly objAssembly = Assembly.LoadFrom(strDLLFile);
                        Assem objAssem = new Assem(objAssembly);
                        objAssem.Filename = strDLLFile;
                        // One DLL can yield several plugin types; each type found gets its own
                        // instance and PlugItem.
                        Type[] artObject = objAssem.FindInterfaces(arInterface);
                        foreach (Type ob in artObject)
                        {
                            object objPlugin = objAssem.CreateInstance(ob);

                            if (objPlugin != null)
                            {
                                if (OnLoad != null)
                                    OnLoad(oFi.Name);
                                PlugItem plugItem = new PlugItem();
                                plugItem.Ass = objAssem;
                                plugItem.Instance = objPlugin;
                                // Only the immediate base type is checked, so a control deriving
                                // from another UserControl subclass is not flagged.
                                plugItem.IsUserControl = ob.BaseType.FullName == "System.Windows.Forms.UserControl";
                                // An item with the same ToString as one already collected is left
                                // out of the result, but its instance has still been created and,
                                // if it is IPlugBI, still receives the host below.
                                if (!Exists(alPlugItems, plugItem))
                                    alPlugItems.Add(plugItem);

                                IPlugBI plugItemBI = objPlugin as IPlugBI;
                                if (plugItemBI != null)
                                    plugItemBI.Host = Singleton.Instance.Host;
                            }
                            else
                                throw new PlugListException("Cannot create instance of type " + ob.ToString() + " in assembly " + objAssem.Filename);

                            bLoaded = true;
                        }
                    }
                    catch (System.BadImageFormatException)
                    {
                        // This occurs when trying to load a non .NET dll; such files are skipped.
                    }
                    catch (Exception ex)
                    {
                        // Any failure other than a bad image stops loading of all remaining DLLs.
                        throw new PlugListException("Error in module " + strDLLFile, ex);
                    }
                }

            }
            catch (PlugListException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new PlugListException("Error", ex);
            }

            //If any Plugins were loaded, set the return values
            object[] aItem = null;
            object[] aMethod = null;
            if (bLoaded)
            {
                //Create the return arrays
                aItem = new object[alPlugItems.Count];
                aMethod = new object[alPlugItems.Count];
                // Both arrays share indexes: aMethod[i] is the Instance of the PlugItem in
                // aItem[i].
                for (int i = 0; i < aItem.Length; i++)
                {
                    aItem[i] = alPlugItems[i];
                    aMethod[i] = ((PlugItem)alPlugItems[i]).Instance;
                }
            }

            Valmebex.DerivedSite.DerivedSite.M_PlugIns = aMethod;

            return aItem;
        }

        public void Sort()
        {
            // Uses each item's IComparable implementation; the sort throws
            // InvalidOperationException if PlugItem does not provide one.
            InnerList.Sort();
        }

        /// <summary>
        /// Runs a command on each IPlugBI plugin it targets and returns true if at least one Exec
        /// returned true; aobjOut then holds one clone per successful plugin, with DestPlug set. A
        /// TargetID starting with '$' selects plugins whose Support accepts it, and an empty
        /// TargetID selects every plugin. Any other value is compared case-insensitively with
        /// PlugID, e.g. "DataBase" becomes "database" and matches a PlugID of "Database".
        /// </summary>
        public bool Executes(PlugCmd aobjIn, out ArrayList aobjOut)
        {
            aobjOut = new ArrayList();
            bool returnValue = false;
            try
            {
                string sTarget = aobjIn.TargetID;
                string sTargetInterface = "";
                if (sTarget.Length > 0 && sTarget[0] == '$')
                    sTargetInterface = sTarget;
                else
                    sTarget = sTarget.ToLower();

                foreach (PlugItem currPlugItem in List)
                {
                    IPlugBI BIplugItem = currPlugItem.Instance as IPlugBI;

                    if (BIplugItem != null)
                    {
                        try
                        {
                            //If the target is '$' defined then check against Support function or if the ID matches else skip processing 
                            bool bPlugIsNotTarget = false;
                            if (sTargetInterface != "")
                            {
                                if (!BIplugItem.Support(sTargetInterface))
                                    bPlugIsNotTarget = true;
                            }
                            else if (sTarget != "" && BIplugItem.PlugID.ToLower() != sTarget)
                                bPlugIsNotTarget = true;

                            if (!bPlugIsNotTarget)
                            {
                                //If we're here, then execute
                                PlugCmd cmdClone = aobjIn.Clone();
                                if (BIplugItem.Exec(cmdClone))
                                {
                                    returnValue = true;
                                    cmdClone.DestPlug = BIplugItem;
                                    aobjOut.Add(cmdClone);
                                }
                            }
                        }
                        catch (ApplicationException ex)
                        {
                            // Transfer the application exceptions to the StartUp function for processing
                            throw ex;
                        }
                        catch (Exception ex)
                        {
                            // Other failures end the loop, so later plugins do not run, and are
                            // wrapped with the failing plugin's ID.
                            throw new PlugListException("Error in plugin " + ((IPlugBI)currPlugItem.Instance).PlugID, ex);
                        }
                    }
                }
            }
            catch (ApplicationException ex)
            {
                // Transfer the application exceptions to the StartUp function for processing
                throw ex;
            }
            catch (Exception ex)
            {
                // Also reached when TargetID is null, since reading its Length throws before any
                // plugin runs.
                throw new PlugListException("Error in command object " + aobjIn.ToString(), ex);
            }

            return returnValue;
        }

        /// <summary>
        /// Requires exactly one IPlugBI plugin that supports "$Database" and stores it as
        /// Singleton.Instance.Database; finding none, or a second one, ends in a PlugListException.
        /// </summary>
        private void FindDatabase()
        {
            bool bDatabaseDone = false;
            try
            {
                foreach (PlugItem currPlugItem in List)
                {
                    IPlugBI BIplugItem = currPlugItem.Instance as IPlugBI;
                    if (BIplugItem != null)
                    {
                        try
                        {
                            if (BIplugItem.Support("$Database"))
                            {
                                if (bDatabaseDone)
                                    throw new PlugListException("Multiple databases have been found: " + currPlugItem.ToString() + " and " + Singleton.Instance.Database.ToString());

                                bDatabaseDone = true;
                                Singleton.Instance.Database = BIplugItem;
                            }
                        }
                        catch (Exception ex)
                        {
                            throw new PlugListException("FindDatabase error in plug " + BIplugItem.PlugID, ex);
                        }
                    }
                }
            }
            catch (PlugListException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new PlugListException("Error looking for database plugin", ex);
            }

            if (!bDatabaseDone)
                throw new PlugListException("No database plugin found");
        }

        public void InitAll()
        {
            try
            {
                //First we must determine if there is a database plugin. Ths plugin cannot be called Init because
                //it is needed by the load function of other plugins
                FindDatabase();

                //Next call the Init function for all the plugins
                foreach (PlugItem currPlugItem in List)
                {
                    IPlugBI BIplugItem = currPlugItem.Instance as IPlugBI;
                    if (BIplugItem != null)
                    {
                        try
                        {
                            BIplugItem.Init();
                        }
                        catch (Exception ex)
                        {
                            // The first failing Init stops the loop, so later plugins are not
                            // initialised and PostInitAll is not sent.
                            throw new PlugListException("Init error in plug " + BIplugItem.PlugID, ex);
                        }
                    }
                }

                //Now that all the plugins are initialised, we need to call PostInitAll. This will simulate an appstartup.
                //All plugins will receive the Host interface and then a call PostInitAll command. The PostInitAll command
                //will enable younger plugins to conect with older plugins that may not have necessarily be there during
                //the Init stage.
                PostInitAll();
            }
            catch (PlugListException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new PlugListException("Error initialising plugins", ex);
            }
        }

        public void TermAll()
        {
            try
            {
                foreach (PlugItem currPlugItem in List)
                {
                    IPlugBI BIplugItem = currPlugItem.Instance as IPlugBI;
                    if (BIplugItem != null)
                    {
                        try
                        {
                            BIplugItem.Term();
                        }
                        catch (Exception ex)
                        {
                            // Term runs in list order; the first failing Term stops the loop, so
                            // later plugins are not terminated.
                            throw new PlugListException("Term error in plug " + BIplugItem.PlugID, ex);
                        }
                    }
                }
            }
            catch (PlugListException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new PlugListException("Error", ex);
            }
        }

        /// <summary>
        /// Sends the PostInitAll command through the host, with the host as the command's first
        /// argument. The cast requires the host to implement IPlugBI; an InvalidCastException here
        /// is wrapped like any other failure.
        /// </summary>
        private void PostInitAll()
        {
            try
            {
                PlugCmd objCommand = new PlugCmd((IPlugBI)Singleton.Instance.Host, "", "PostInitAll", null);
                Singleton.Instance.Host.Execute(objCommand);
            }
            catch (Exception ex)
            {
                throw new PlugListException("PostInitAll error ", ex);
            }
        }
    }
}
