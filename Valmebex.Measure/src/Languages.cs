/*
 * Wraps one of four language codes and turns it into a display name from the assembly's
 * "Valmebex.Measure.Language" string resources. GetLanguages builds one wrapper per enum value, so
 * any list built from it follows the enum's declaration order.
 */
using System;
using System.Resources;
using System.Reflection;

namespace Valmebex.Measure
{
public class Languages
{

	public enum Language
	{
		EN, IT, FR, SP
	}

	Language m_eLanguage;
	
	static private ResourceManager resources = new ResourceManager("Valmebex.Measure.Language", Assembly.GetExecutingAssembly());

	public Languages(Language a_eLanguage)
	{
		m_eLanguage = a_eLanguage;
	}

	public string Name
	{
		get{return ToString();}
	}
 
	public Language Lang
	{
		get{return m_eLanguage;} 
	}

	/// <summary>
	/// Name returns this too. A value outside the four cases leaves the result as an empty string.
	/// </summary>
	public override string ToString()
	{
		string retStr = "";
		switch (m_eLanguage)
		{
			case Language.EN:
				retStr = resources.GetString("srEnglish");
				break;
			case Language.FR:
				retStr = resources.GetString("srFrench");
				break;
			case Language.IT:
				retStr = resources.GetString("srItalian");
				break;
			case Language.SP:
				retStr = resources.GetString("srSpanish");
				break;
		}
		return retStr; 
	}
	public static Languages[] GetLanguages()
	{
		// Enum.GetValues yields EN, IT, FR, SP in declaration order. A new enum member is listed
		// automatically but needs a matching case in ToString to get a name.
		Language[] languages = (Language[])System.Enum.GetValues(typeof(Language));
		Languages[] retArr = new Languages[languages.Length];
		for (int i=0; i<languages.Length; i++)
		{
			retArr[i] = new Languages(languages[i]);
		}
		return retArr;
	}

} // class Languages
} // namespace
