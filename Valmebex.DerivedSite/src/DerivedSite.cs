using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using DalleRex.CommonData;
using DalleRex.DataBaseLibrary;

namespace Valmebex.DerivedSite
{
	/// <summary>
	/// A site derived from other sites' data: its logging function "Derived Flow" is, at each
	/// reading, the sum of its source flows, each times its factor (e.g. a district's inflows
	/// less its outflows), over the span all sources cover. A reading missing from any source
	/// gives a missing reading.
	/// </summary>
	public class DerivedSite : DerivedSiteSkeleton
	{
		/// <summary>The plug-ins the host loaded, set by PlugList.Load.</summary>
		public static object[] M_PlugIns;

		/// <summary>The name of the derived site's logging function.</summary>
		public const string DERIVED_FLOW = "Derived Flow";

		public DerivedSite(DataBase db, PWObject site, bool a_blnCreate) : base(db, site, a_blnCreate)
		{
		}

		/// <summary>True when the logging function node is one of the site's sources.</summary>
		public bool ContainsFlow(PWObject loggingFunction)
		{
			PWObject site = loggingFunction.Parent;
			return site != null && m_Sources.Exists(delegate(LoggingFunctionSkeleton source)
			{
				return string.Equals(source.m_SiteName, site.Name, StringComparison.OrdinalIgnoreCase) && source.m_LoggingFunctionName == loggingFunction.Name;
			});
		}

		/// <summary>
		/// Writes the configuration and works the data out again. On the window thread the data
		/// is worked out once the work under way is over: the database tells of a source's new
		/// readings before it takes them in, and the browse tree draws a new site only after its
		/// add event. Derived sites saved one after another are worked out in that order.
		/// </summary>
		public void Save()
		{
			SaveConfig();
			if (SynchronizationContext.Current is WindowsFormsSynchronizationContext)
			{
				SynchronizationContext.Current.Post(delegate { SaveData(); }, null);
			}
			else
			{
				SaveData();
			}
		}

		/// <summary>Replaces the site's logging function with one worked out from the sources now.</summary>
		public void SaveData()
		{
			foreach (PWObject old in m_Site.Select(delegate(PWObject obj) { return obj.IsLoggingFunction(); }, false))
			{
				m_DataBase.RemovePWObject(old);
			}
			LoggingFunction derived = Calculate();
			if (derived != null)
			{
				m_DataBase.AddLoggingFunction(derived);
			}
		}

		/// <summary>The sum of the sources in l/s at the finest source interval; null without data they all cover.</summary>
		private LoggingFunction Calculate()
		{
			List<LoggingFunction> functions = new List<LoggingFunction>();
			List<double> factors = new List<double>();
			foreach (LoggingFunctionSkeleton source in GetSourceLoggingFunctionSkeletons())
			{
				LoggingFunction function = m_DataBase.GetLoggedData(m_DataBase.FindObject(source.m_LoggingFunctionName, ObjectType.LoggingFunction, source.m_PWObject, false));
				if (function != null && function.NumPoints > 0 && function.DataInterval > TimeSpan.Zero)
				{
					functions.Add(function);
					factors.Add(source.m_Factor);
				}
			}
			if (functions.Count == 0)
			{
				return null;
			}
			TimeSpan interval = functions[0].DataInterval;
			DateTime start = functions[0].DataStart;
			DateTime end = functions[0].DataFinish;
			foreach (LoggingFunction function in functions)
			{
				interval = function.DataInterval < interval ? function.DataInterval : interval;
				start = function.DataStart > start ? function.DataStart : start;
				end = function.DataFinish < end ? function.DataFinish : end;
			}
			if (start > end)
			{
				return null;
			}
			List<double> values = new List<double>();
			for (DateTime time = start; time <= end; time += interval)
			{
				double sum = 0;
				for (int i = 0; i < functions.Count && !LoggingFunction.IsNoValueReading(sum); i++)
				{
					DateTime readingTime = time;
					double value = functions[i].GetReading(ref readingTime, true, DataUnitsEnum.lPerSecond);
					sum = LoggingFunction.IsNoValueReading(value) ? LoggingFunction.NO_VALUE : sum + factors[i] * value;
				}
				values.Add(sum);
			}
			LoggingFunction derived = new LoggingFunction(DERIVED_FLOW, m_Site.Name, LoggingFunctionEnum.DerivedFlow,
				functions[0].ReadingsType.ReadingsTypeEnum, DataUnitsEnum.lPerSecond, interval);
			derived.AddLoggedDataBlock(start, values.ToArray(), DataUnitsEnum.lPerSecond);
			return derived;
		}
	}
}
