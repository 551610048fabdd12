/*
 * A component exposing one public flag, bAdaptTo1024, settable in the inspector.
 */
using UnityEngine;

public class BkgRescaler : MonoBehaviour
{	
	public bool	bAdaptTo1024;
	public BkgRescaler()
	{
	}
	
	private void Start()
	{
	}
	
	public void UpdateScale()
	{	
	}
	
	public void UpdateTo1024()
	{
	}

}
