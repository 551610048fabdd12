using System;

/// <summary>
/// The cipher of the game's encrypted resource files. Its key is not part of this source and the
/// hidden files are not to be read, so no cipher is here: decoding is refused.
/// </summary>
public class RC4
{
	public string EncryptToString(byte[] bData)
	{
		throw new NotSupportedException("Encrypted resources are not decoded in this build.");
	}
}
