/*
 * Wraps a StringReader over the given string, passing Peek and Read straight through.
 */
using UnityEngine;
using System.IO;

public class lwStringReader
{
	private StringReader m_Reader;

	public lwStringReader (string sInput)
	{
		m_Reader = new StringReader (sInput);
	}

	public int Peek ()
	{
		return m_Reader.Peek ();
	}

	public int Read ()
	{
		return m_Reader.Read ();
	}
}
