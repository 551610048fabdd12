using System.Xml;

public class lwTools
{
	/// <summary>
	/// The attribute as an int, or nDefault when it is missing or not a number.
	/// </summary>
	public static int GetXmlAttributeInt(XmlReader reader, string sName, int nDefault)
	{
		int nValue;
		return int.TryParse(reader.GetAttribute(sName), out nValue) ? nValue : nDefault;
	}
}
