/*
 * Wraps a loaded assembly so callers can find its public, non-abstract types that implement named
 * interfaces and create instances of them. FindInterfaces walks every type in the assembly and
 * asks CFGetInterface to match each requested fully qualified interface name, ignoring case, then
 * returns the matches as an array. CreateInstance resolves a type by full name in the wrapped
 * assembly and builds it with Activator. Failures are rethrown as AssemException, with text from
 * the shared resource manager.
 */
using System;
using System.Collections;
using System.Resources;
using System.Reflection;

namespace QuateNex
{
	#region Assem
	public class Assem
	{
		#region Constructor and data members
		private Assembly mobjInstance;
		private string mstrFilename;

		public Assem(Assembly aobjInst)
		{
			mobjInstance = aobjInst;
		}
		#endregion

		#region Assem properties
		public string AssemName
		{
			get
			{
				// FullName has the form "Name, Version=..., Culture=..., PublicKeyToken=...", so
				// the first comma-separated part is the simple name.
				string strFullName = mobjInstance.FullName.ToString();
				string[] strFullNameParts = 
					strFullName.Split(new char[]{','});
				return strFullNameParts[0];
			}
		}

		public Assembly Assmbly
		{
			get{return mobjInstance;}
		}

		public string Filename
		{
			get{return mstrFilename;}
			set{mstrFilename = value;}
		}
		#endregion

		#region Special Assem Methods
		
		public Type[] FindInterfaces(string astrInterface)
		{
			string[] strInterface = new string[]{astrInterface};
			return FindInterfaces(strInterface);

		}

		public Type[] FindInterfaces(string[] astrInterface)
		{
			ArrayList intfList = new ArrayList();

			try
			{
				foreach (Type typ in mobjInstance.GetTypes())
				{
					try
					{
                        bool isPublic = typ.IsPublic;
                        bool isAbstract = 
                                ((typ.Attributes & TypeAttributes.Abstract) == TypeAttributes.Abstract);

                        if (isPublic && !isAbstract)
						{
							// A type that implements two of the requested interfaces is added once
							// for each match, so the result can hold duplicates.
							foreach (string intf in astrInterface)
							{
                                Type found = CFGetInterface(typ, intf, true);
                                if (found != null)
								{
                                    intfList.Add(typ);
								}
							}
						}
					}
					catch (Exception ex)
					{
                        // Wraps the failure with the offending type's name. The outer catch then
                        // wraps this exception a second time.
                        throw new AssemException(
                            string.Format("{0} {1}", resourceManager.GetString("srErrorprocessingtype"),typ.ToString()), ex);
					}
				}
			}
			catch (Exception ex)
			{
                throw new AssemException(
                    string.Format("{0} {1}",resourceManager.GetString("srErrorlookingforinterface"),astrInterface), ex);
			}
			
			// Copies the untyped list into a typed array. The array is empty when nothing matched.
			Type[] types = new Type[intfList.Count];

			for (int i = 0; i < intfList.Count; i++)
			{
				types[i] = (Type)intfList[i];
			}

			return types;
		}

		private Type CFGetInterface(Type aobjType, string astrInterface, bool abolIgnoreCase)
		{
			// Starts as "[all]", so an error thrown by GetInterfaces is reported against all
			// interfaces. Inside the loop it names the interface being checked.
			string strType = "[all]";
            Type[] intf;
			try
			{
                intf = aobjType.GetInterfaces();
				// Loop through the interfaces.
				foreach (Type t in intf)
				{
					strType = t.Name;
					// For interface IPlugin in namespace Foo.Bar this gives "Foo.Bar.IPlugin".
					// With no namespace it gives ".IPlugin".
					string strTypeFQN = t.Namespace + "." + t.Name;

					// Compare the interface fully qualified name
					// with the requested interface name, using
					// the requested string comparison method.
                    if (String.Compare(astrInterface, strTypeFQN, abolIgnoreCase) == 0)
					{
						// Return the first matching interface
						// object found.
						return(t);
					}

					
				}//foreach type
			}//try
			catch (Exception ex)
			{
				throw new AssemException(
					string.Format("{0} {1} {2} {3}",
						resourceManager.GetString("srErrorfindinginterface"),
						astrInterface,
						resourceManager.GetString("srintype"),
						strType),
					ex);
			}

			// No matching interface object found.
			return null;
		}
		#endregion

		#region Activation methods
		public object CreateInstance(Type atypType)
		{
			Type typ;
			object objCreateInstance = null;
			try
			{
				// Looks the name up in the wrapped assembly only. If no type there has that name,
				// typ is null and the method returns null without throwing.
				typ = mobjInstance.GetType(atypType.FullName);

                if (typ != null)
                {
                    objCreateInstance = Activator.CreateInstance(typ);
                }

			}//try
			catch (Exception ex)
			{
				throw new AssemException(
					string.Format("{0} {1}", resourceManager.GetString("srErrorwithtype"),atypType.FullName),ex);
			}//catch
			return objCreateInstance;
		}

		#endregion
        
        /// <summary>
        /// Error texts come from the DalleRex.Language resources in the executing assembly.
        /// </summary>
        private static ResourceManager resourceManager = new ResourceManager("DalleRex.Language", System.Reflection.Assembly.GetExecutingAssembly());

	}//class
	#endregion
}
