/*
 * Static bridge between a shared DataBase and the alarm UI. SetDatabase must be called first,
 * because every query returns an empty result while no database is set. Queries find a logger site
 * by serial number. They then either list its standard, non-cumulative logging functions or sample
 * one function's readings over a time range. Add and remove notifications from the database are
 * turned, on a thread-pool worker, into DatabaseChanged events that carry the serial numbers of
 * the affected sites.
 */
using System;
using System.Collections.Generic;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;
using System.Threading;


namespace Valmebex.Logger.DeltaSeries.UI.Alarms
{
    public class DataFetch
    {

        /// <summary>
        /// Shared by all static members. It is null until SetDatabase is called, and every query
        /// checks it before use.
        /// </summary>
        static DataBase m_Database = null;

        /// <summary>
        /// Set by each change notification. The worker keeps making passes while this is true, so a
        /// change that arrives during a pass triggers one more pass.
        /// </summary>
        static bool m_UpdateRequired = false;
        /// <summary>
        /// True while a worker is running, so a notification that arrives then only sets
        /// m_UpdateRequired instead of queuing a second worker.
        /// </summary>
        static bool m_Updating = false;

        
        
        /// <summary>
        /// Detaches the handler from the old database before the swap, so the old database's add
        /// and remove events no longer raise DatabaseChanged. Passing null only detaches. Add and
        /// remove both go to the same handler.
        /// </summary>
        public static void SetDatabase(DataBase newDatabase)
        {
     
            if (m_Database != null)
            {
                m_Database.OnRemovePWObjectEventHandler -= m_Database_OnPWObjectsChanged;
                m_Database.OnAddPWObjectEventHandler -= m_Database_OnPWObjectsChanged;
                
            }
            
            m_Database = newDatabase;

            if(m_Database != null)
            {
                m_Database.OnRemovePWObjectEventHandler += m_Database_OnPWObjectsChanged;
                m_Database.OnAddPWObjectEventHandler += m_Database_OnPWObjectsChanged;
                

            }


        }

        /// <summary>
        /// Returns one LogFuncLite for each direct child of the site that is a logging function
        /// with logged data, is not cumulative and has the standard readings type. The array is
        /// empty when no database is set or no site has the serial number.
        /// </summary>
        public static LogFuncLite[] GetAvaliableAverageData(string serialNumber)
        {
            var logFuncList = new List<LogFuncLite>();

            if (m_Database != null)
            {
                PWObject site = null;
                if (TryFindSite(serialNumber, out site))
                {
                    for (int i = 0; i < site.Children.Count; i++)
                    {
                        var child = site.Children[i] as PWObject;
                        
                        if (child.IsLoggingFunction())
                        {
                            var logFunction = m_Database.GetLoggedData(child);

                            if (logFunction != null)
                            {
                                if (!logFunction.IsCumulative() && logFunction.ReadingsType.ReadingsTypeEnum == ReadingsTypeEnum.rtStandard)
                                {
                                    logFuncList.Add(new LogFuncLite(logFunction));
                                }

                            }
                        }

                    }


                }
            }

            return logFuncList.ToArray(); 
        }

        /// <summary>
        /// Callers must check m_Database for null first, since this dereferences it. Returns false
        /// when the manager finds no site for the serial number.
        /// </summary>
        private static bool TryFindSite(string serialNumber, out PWObject outputSite)
        {
            outputSite = m_Database.Manager.LookUpSerialNumberSite(serialNumber);

            if (outputSite != null) return true;

            return false;
        }

        /// <summary>
        /// Samples the named logging function of the site at start, start plus one interval, and so
        /// on up to and including end. NO_VALUE readings become null so that gaps keep their
        /// position. unitLabel and the array stay empty when the site or the function is not found.
        /// </summary>
        public static double?[] GetData(string serialNumber, string loggingFunctionName, TimeSpan interval, DateTime start, DateTime end, out string unitLabel)
        {
            var readings = new List<double?>();
            unitLabel = string.Empty;

            if (m_Database != null)
            {
                PWObject site = null;
                if(TryFindSite(serialNumber, out site))
                {
                    var logFunction = m_Database.FindObject(loggingFunctionName, ObjectType.DataTypeLogging, site, false) as PWObject;
                    if (logFunction != null)
                    {
                        var logData = m_Database.GetLoggedData(logFunction);
                        double reading = 0.0;

                        int counter = 0;
                        // The do-while always takes at least one sample, even when start is after
                        // end. Example: start 00:00, end 00:30 and a 10-minute interval run
                        // counter 0 to 3, giving four samples at 00:00, 00:10, 00:20 and 00:30.
                        // Counter 4 lands at 00:40, which is past end, so the loop stops.
                        do
                        {
                            // Each sample time is computed from start, not by adding to the
                            // previous sample time.
                            DateTime date = start.AddSeconds(interval.TotalSeconds * counter);
                            reading = logData.GetReading(ref date , true);

                            if (reading != LoggingFunction.NO_VALUE)
                            {
                                readings.Add(reading);
                            }
                            else
                            {
                                readings.Add(null);
                            }

                            counter++;
                        } while (!(start.AddSeconds(interval.TotalSeconds * counter) > end));

                        // The label is the unit description followed by its short form in
                        // brackets.
                        unitLabel = string.Format("{0} ({1})",logData.DataUnits.Description, logData.DataUnits.ShortDescription);

                    }//Logging function found//
                }//Logger Found//

            }//DB_PWObjectFound//


            return readings.ToArray();
        }

        public static event EventHandler<SitesChangedEventArgs> DatabaseChanged;

        /// <summary>
        /// Handles both add and remove notifications. The event args and m_Database are read later
        /// on the worker thread, after this method has returned.
        /// </summary>
        static void m_Database_OnPWObjectsChanged(Object sender, PWObjectEventArgs e)
        {

            if (m_Updating)
            {
                m_UpdateRequired = true;
                return;
            }

            m_UpdateRequired = true;
  
            // Before each pass the worker clears the flag, and each pass raises DatabaseChanged
            // once, on the thread-pool thread, with m_Database as sender. Every pass works from
            // the notification e that started this worker.
            ThreadPool.QueueUserWorkItem(new WaitCallback((object args) =>
                {
                    m_Updating = true;

                    while (m_UpdateRequired)
                    {
                        m_UpdateRequired = false;

                        var serialNumbers = new List<string>();

                        // Folders and divisions are searched recursively for DeltaSeries sites. A
                        // site adds its Name, and a logging function or alarm adds its parent's
                        // serial number. Any other object type leaves the list empty, and the
                        // event is still raised with no serial numbers.
                        switch (e.PWObject.DataObjectType)
                        {
                            case ObjectType.DataTypeSubAPartFolder:
                            case ObjectType.DataTypePartFolder:
                            case ObjectType.DataTypeDivision:
                                m_Database.RecurseObjects(new RecurseObjectsHandler(SearchForSites), e.PWObject, serialNumbers);

                                break;

                            case ObjectType.DataTypeSite:
                                serialNumbers.Add(e.PWObject.Name);

                                break;

                            case ObjectType.DataTypeLogging:
                                serialNumbers.Add(e.PWObject.Parent.SerialNumber);
                                

                                break;

                            case ObjectType.DataTypeAlarm:
                                serialNumbers.Add(e.PWObject.Parent.SerialNumber);
                                

                                break;

                        }

                        if (DatabaseChanged != null)
                        {
                            DatabaseChanged(m_Database, new SitesChangedEventArgs(serialNumbers));
                        }
                    }


                    m_Updating = false;
                }));



        }

        /// <summary>
        /// Callback for RecurseObjects. It adds the serial number of each site whose serial number
        /// is not empty and whose LoggerFamily is exactly "DeltaSeries". args must be the
        /// List&lt;string&gt; being filled, and the method always returns null.
        /// </summary>
        static PWObject SearchForSites(PWObject procObject, object args, bool isFirstPass)
        {
            var serialNumbers = args as List<string>;

            if (procObject.DataObjectType == ObjectType.DataTypeSite && procObject.SerialNumber.Length > 0 && procObject.LoggerFamily == "DeltaSeries")
            {
                serialNumbers.Add(procObject.SerialNumber);
            }

            return null;
        }

    }

    /// <summary>
    /// Carries the serial numbers of the sites affected by a database change.
    /// </summary>
    public class SitesChangedEventArgs : EventArgs
    {
        public string[] SerialNumbers { get; private set; }
        

        public SitesChangedEventArgs(List<string> serialNumbers)
        {
            // Copied into an array, so later changes to the caller's list do not show through.
            this.SerialNumbers = serialNumbers.ToArray();
        }

        
    }
}
