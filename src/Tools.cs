using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.IO;
using System.Text;
using System.Xml;

public class Tools
{
	static Dictionary<string, int> m_Dictionary ;

	
	/**
	 * Check if there is an intersection between both segment ( [v1a, v1b] and [v2a, v2b] ) and compute them
	 **/
	public static bool IsIntersection(  Vector2 v1a, Vector2 v1b, 
										Vector2 v2a, Vector2 v2b, ref Vector2 inter)
	{
		// A vertical first segment is handled apart because its slope would divide by zero; the
		// crossing must lie strictly inside both segments, so touching an endpoint does not count.
		if (v1a.x == v1b.x)
		{
			if (v2a.x == v2b.x) // two parallel vertical vectors ...
				return false;
			
			// The second segment must straddle the vertical line x = v1a.x strictly; a segment
			// ending exactly on it is rejected.
			if ( (v2a.x < v1a.x && v2b.x > v1a.x) || (v2a.x > v1a.x && v2b.x < v1a.x) )
			{
				float yv2 = 0;
				if (v2a.y == v2b.y)
				{
					yv2 =  v2a.y;
				}
				else
				{
					float a2 = (v2b.x == v2a.x) ? 0 : (v2b.y - v2a.y ) / (v2b.x - v2a.x);
					float b2 = v2a.y - a2 * v2a.x;
					
					// Example: v2 from (0,0) to (4,8) gives a2 = 2, b2 = 0, so at x = 3 the
					// crossing height is 6.
					yv2 = a2 * v1a.x + b2;
				}
				
				if ( (yv2 < v1a.y && yv2 > v1b.y) || (yv2 > v1a.y && yv2 < v1b.y) )
				{
					Debug.Log("##### intersection ! ");
					inter.x = v1a.x;
					inter.y = yv2;
					return true;
				}
			}
			
		}
		else if (v1a.y == v1b.y)
		{
			// Mirror of the vertical case with the roles of x and y swapped.
			if (v2a.y == v2b.y) // two parallel horizontal vectors ...
				return false;
			
			if ( (v2a.y < v1a.y && v2b.y > v1a.y) || (v2a.y > v1a.y && v2b.y < v1a.y) )
			{
				float xv2 = 0;
			
				if (v2a.x == v2b.x)
				{
					xv2 = v2a.x; // the segment is vertical ...
				}
				else
				{
					float a2 = (v2b.x == v2a.x) ? 0 : (v2b.y - v2a.y ) / (v2b.x - v2a.x);
					float b2 = v2a.y - a2 * v2a.x;
				
					// a2 cannot be zero here, since equal y values were taken by the branch above.
					xv2 = (v1a.y - b2)/a2;
				}
			
				if ( (xv2 < v1a.x && xv2 > v1b.x) || (xv2 > v1a.x && xv2 < v1b.x) )
				{
					Debug.Log("##### intersection ! ");
					inter.x = xv2;
					inter.y = v1a.y;
					return true;
				}
			}
			
			
		}
		else
		{
		
			// General case: both lines are written as y = a*x + b. A vertical second segment gets
			// slope 0 here, which gives a wrong line rather than an exception.
			float a1 = (v1b.x == v1a.x) ? 0 : (v1b.y - v1a.y ) / (v1b.x - v1a.x);
			float b1 =  v1a.y - a1 * v1a.x;
		
			float a2 = (v2b.x == v2a.x) ? 0 : (v2b.y - v2a.y ) / (v2b.x - v2a.x);
			float b2 = v2a.y - a2 * v2a.x;
			
			// Equal slopes, whether parallel or collinear, report no crossing, even when the
			// segments overlap.
			if (a1 != a2)
			{
				inter.x = (b2 - b1) / (a1 - a2);
				inter.y = a1 * inter.x + b1;
				Debug.Log("#################################################################");
				Debug.Log("inter : "+inter+" ## "+v1a+","+v1b+" ## "+v2a+","+v2b);
				
				// Unlike the axis-aligned branches, this bounds test is inclusive, so a crossing
				// at an endpoint counts.
				return (((inter.x >= v1a.x && inter.x <= v1b.x) || (inter.x <= v1a.x && inter.x >= v1b.x)) &&
						((inter.x >= v2a.x && inter.x <= v2b.x) || (inter.x <= v2a.x && inter.x >= v2b.x)) &&
						((inter.y >= v1a.y && inter.y <= v1b.y) || (inter.y <= v1a.y && inter.y >= v1b.y)) &&
						((inter.y >= v2a.y && inter.y <= v2b.y) || (inter.y <= v2a.y && inter.y >= v2b.y)) );
						
			}
		}
		
		return false;
	}
	/**
	 * Check if there is an Intersection between 2 rectangles (possibly autest) and see if there is the
	 * the same space used.
	 * If yes, modify the R1 to have the intersection with R2 ...
	 *
	 * in : - R1 rectangle A
	 * 		- R2 rectangle B
	 * out : - B1 translate to B1 to avoid B1 # B2
	 * 		 - return true of false if B1 & B2 has intersection
	 **/
	public static bool IsRectIntersection(ref Rect r1, Rect r2, bool bComputeIntersect)
	{
		// no horizontal/vertical overlap
		if( r1.x >= (r2.x + r2.width) )
			return false; // rect A is on the right
		// Edges that only touch do not count as overlap, because each comparison uses >= or <=.
		if( (r1.x + r1.width) <= r2.x )
			return false; // rect A is on the left
		if( r1.y >= (r2.y + r2.height) )
			return false; // rect A is on the top
		if( (r1.y + r1.height) <= r2.y )
			return false; // rect A is on the bottom
		
		if (bComputeIntersect)
		{
			// Picks the smallest push that moves r1 out of r2: 1 right, 2 left, 3 up in y, 4 down
			// in y. It stays 0 if r1 spans r2 on every side, and then r1 is left unchanged.
			int nDirect = 0;
			float fDist = -1.0f;
			if (r1.x > r2.x)
			{
				float fPushDist = Mathf.Abs((r2.x + r2.width) - r1.x);
				fDist = fPushDist;
				nDirect = 1;
			}
			if ((r1.x + r1.width) <  (r2.x + r2.width))
			{
				float fPushDist = Mathf.Abs(r1.x + r1.width - r2.x);
				// A later direction only wins when its distance is strictly shorter, so ties go to
				// the first direction tested.
				if (fPushDist < fDist || fDist == -1.0f) { fDist = fPushDist; nDirect = 2; }
			}
			if (r1.y > r2.y)
			{
				float fPushDist = Mathf.Abs((r2.y + r2.height) - r1.y);
				if (fPushDist < fDist || fDist == -1.0f) { fDist = fPushDist; nDirect = 3; }
			}
			if ((r1.y + r1.height) <  (r2.y + r2.height))
			{
				float fPushDist = Mathf.Abs(r1.y + r1.height - r2.y);
				if (fPushDist < fDist || fDist == -1.0f) { fDist = fPushDist; nDirect = 4; }
			}
		
			switch(nDirect)
			{
				case 1 : r1.x = r2.x + r2.width; break; /// on computera si possible à droite de r2
				case 2 : r1.x = r2.x - r1.width; break; /// on computera si possible à gauche de r2
				case 3 : r1.y = r2.y + r2.height; break; /// sinon, on computera en dessous de r2
				case 4 : r1.y = r2.y - r1.height; break; /// sinon, on computera au dessus de r2
			}
		}
		
		return true;
		
	}
	
	
	/**
	 * Compute the collision point on the rect (if it exist) by computing the segment [v1, v2] and
	 * deduce an outside entry point ...
	 *
	 * in : - uRect is the rectangle we should compute
	 *		- v1 is the last nested point that is occuped by us
	 *		- v2 is the first not nested point that isnot occuped by us
	 * out : return the collision point (if exist or just v2 ... )
	 *
	 **/
	public static Vector2 ComputeCollisionPoint(Rect uRect, Vector2 v1, Vector2 v2)
	{
		Vector2 vCollPoint = Vector2.zero;
		Debug.Log(" ComputeCollisionPoint : "+uRect+" ## "+v1+" ## "+v2);
		
		// The first corner is repeated at the end so edges i to i+1 close the rectangle for i in
		// 0..3.
		Vector2[] vr = 
		{
			new Vector2(uRect.x, uRect.y),
			new Vector2(uRect.x + uRect.width, uRect.y),
			new Vector2(uRect.x + uRect.width, uRect.y + uRect.height),
			new Vector2(uRect.x, uRect.y + uRect.height),
			new Vector2(uRect.x, uRect.y),
		};
		
		Vector2[] vInterTab = { new Vector2(0,0), new Vector2(0,0) };
		
		int nNbInter = 0;
		
		// At most two crossings are kept; a segment through a corner can hit two edges at the same
		// point.
		for (int i = 0 ; nNbInter < 2 && i < 4 ; ++i)
		{
			if (IsIntersection(vr[i], vr[i+1], v1, v2, ref vInterTab[nNbInter]))
				nNbInter++;
		}
		
		// Result is the midpoint of the part of [v1, v2] inside the rectangle, with y taken back
		// onto the segment's line (for a vertical segment, the midpoint's y). Example: crossings
		// at x = 2 and x = 6 give x = 4.
		if (nNbInter == 2)
		{
			Debug.Log(" ComputeCollisionPoint : "+uRect+" ## "+v1+" ## "+v2);
			Debug.Log(" Intersect Points : "+vInterTab[0]+" ## "+vInterTab[1]);
			
			vCollPoint.x = (vInterTab[0].x + vInterTab[1].x ) / 2.0f;
			if (!computeYwithX(v1, v2, vCollPoint.x, ref vCollPoint.y))
				vCollPoint.y = (vInterTab[0].y + vInterTab[1].y ) / 2.0f;
		}
		else if (nNbInter == 1)
		{
			Debug.Log(" Intersect Points : "+vInterTab[0]);
			// With one crossing, the other end of the inner part is whichever endpoint lies inside
			// the rectangle.
			vInterTab[1] = uRect.Contains(v1) ? v1 : v2;
			
			vCollPoint.x = (vInterTab[0].x + vInterTab[1].x ) / 2.0f;
			if (!computeYwithX(v1, v2, vCollPoint.x, ref vCollPoint.y))
				vCollPoint.y = (vInterTab[0].y + vInterTab[1].y ) / 2.0f;
		}
		// With no crossing the result is (0,0), not v2.
		return vCollPoint;
	}
	
	public static bool computeYwithX(Vector2 v1, Vector2 v2, float x, ref float y)
	{
		// Returns false and leaves y untouched for a vertical segment, since y is not a function
		// of x there.
		if ( v1.x == v2.x )
			return false;
		
		if (v1.y == v2.y)
		{
			y = v1.y;
			return true ;
		}
		
		float fQ = (v2.y - v1.y) / (v2.x - v1.x);
		float b = v1.y - fQ * v1.x;
		
		y = fQ * x + b;
		
		return true;
	}
	
	/**
	 * Load a text file
	 *
	 **/
	public static string LoadTextFile(string sFileName, string extension, ref bool bFromResource)
	{
		// A file beside the data folder takes priority over the built-in Resources asset of the
		// same name; the resource lookup ignores the extension.
		bFromResource = false;
		string sRes = string.Empty;
		
		{
			string sFilePath = Application.dataPath + "/../" + sFileName + extension;
			FileInfo fInfo = new FileInfo(sFilePath);
			if (fInfo.Exists)
			{
				StreamReader sr = null;
			    sr = File.OpenText(sFilePath) ;
			    // An existing but empty file yields an empty string and still counts as not from
			    // resources.
			    if (sr != null && !sr.EndOfStream)
				{
					sRes = sr.ReadToEnd();
				}
			    sr.Close();
				Debug.Log("Text File loaded from : " + sFilePath);
			}
			else
			{
				
			    TextAsset TAs = Resources.Load(sFileName) as TextAsset;
			    if (TAs != null)
				{
					sRes = TAs.ToString();
					bFromResource = true;
				}
				else
				{
					Debug.LogError("Can't open Resource " + sFileName + " !");
				}
			}
		}
	    return sRes;
	}
	
	/**
	 *	Check if a text file exists
	 **/
	public static bool IsTextExist(string sFileName, string extension)
	{
		
		{
			string sFilePath = Application.dataPath + "/../" + sFileName + extension;
			FileInfo fInfo = new FileInfo(sFilePath);
			if (fInfo.Exists)
			{
				return true;
			}
		
		    TextAsset TAs = Resources.Load(sFileName) as TextAsset;
		    if (TAs != null)
			{
				return true;
			}
			
			return false;
		}
		
	}
	
	/**
	 * Position an XMLReader on a Start Element given
	 **/
	public static bool FindStartElement(string sName, ref XmlReader xr)
	{
		// Matching ignores case, so "X" also finds <x>, as written by WriteVector3ToXml.
		sName = sName.ToUpper();
		// Reads forward only; a search that fails leaves the reader at the end of the stream.
		while (xr.Read())
		{
			if (xr.NodeType == XmlNodeType.Element && xr.Name.ToUpper() == sName)
				break;
		}
		if (xr.NodeType != XmlNodeType.Element || xr.Name.ToUpper() != sName)
			return false;
		
		return true;
	}
	
	/**
	 * Read a float from an XML stream
	 **/
	public static float ReadFloatFromXml(ref XmlReader xr)
	{
		if (xr.Read())
		{
			// Reads the element's text node in the invariant culture, as the writer writes it; bad
			// text throws rather than returning 0.
			return float.Parse(xr.Value, System.Globalization.CultureInfo.InvariantCulture);
		}
		
		return 0.0f;
	}
	/**
	 * Read a bool from a string  
	 **/
	public static bool ReadBool(string sValue, bool bDefault)
	{
		if (sValue != null && sValue != string.Empty)
		{
			switch (sValue.ToUpper())
			{
				case "FALSE":
				case "OFF":
				case "NO":
				case "0":
				{
					return false;
				}
			
				case "TRUE":
				case "ON":
				case "YES":
				case "1":
				// "-1" is read as true, as some boolean conventions do.
				case "-1":
				{
					return true;
			
				}
			}
		}
		return bDefault;
	}
	/**
	 * Read a Vector3 from an Xml stream
	 **/
	public static Vector3 ReadVector3FromXml( ref XmlReader xr)
	{
		Vector3 v = Vector3.zero;
			
		if (FindStartElement("X", ref xr))
			v.x = ReadFloatFromXml(ref xr);
		if (FindStartElement("Y", ref xr))
			v.y = ReadFloatFromXml(ref xr);
		if (FindStartElement("Z", ref xr))
			v.z = ReadFloatFromXml(ref xr);
		
		return v;
	}
	/**
	 * Write a Vector3 to an Xml
	 **/
	public static void WriteVector3ToXml(ref XmlTextWriter xw, Vector3 vPos, string sTabSpace)
	{
	// POSITION 3D
			xw.WriteStartElement("x");
			xw.WriteValue(vPos.x);
			xw.WriteEndElement();
			xw.WriteWhitespace(sTabSpace);
			xw.WriteStartElement("y");
			xw.WriteValue(vPos.y);
			xw.WriteEndElement();
			xw.WriteWhitespace(sTabSpace);
			xw.WriteStartElement("z");
			xw.WriteValue(vPos.z);
			xw.WriteEndElement();
	}
	/**
	 * Read a Vector2 from an Xml stream
	 **/
	public static Vector2 ReadVector2FromXml( ref XmlReader xr)
	{
		Vector2 v = Vector2.zero;
			
		if (FindStartElement("X", ref xr))
			v.x = ReadFloatFromXml(ref xr);
		if (FindStartElement("Y", ref xr))
			v.y = ReadFloatFromXml(ref xr);
		
		return v;
	}
	/**
	 * Get an Integer attribute from an Xml Reader
	 **/
	public static int GetXmlIntAttribute(System.Xml.XmlReader xr, string sName, int nDefaultValue)
	{
		try
		{
			// Only a missing attribute falls back to the default; malformed text still throws
			// FormatException.
			int nValue = int.Parse(xr.GetAttribute(sName));
			return nValue;
		}
		catch (System.ArgumentNullException)
		{
			return nDefaultValue;
		}
	}
	/**
	 * Get a Float attribute froman XmlReader
	 **/
	public static float GetXmlFloatAttribute(System.Xml.XmlReader xr, string sName, float fDefaultValue)
	{
		try
		{
			float fValue = float.Parse(xr.GetAttribute(sName), System.Globalization.CultureInfo.InvariantCulture);
			return fValue;
		}
		catch (System.ArgumentNullException)
		{
			return fDefaultValue;
		}
	}
	/**
	 * get a Boolean attribute from an XMLReader
	 **/
	static public bool GetXmlBoolAttribute(System.Xml.XmlReader xr, string sName, bool bDefaultValue)
	{
		try
		{
			string sValue = xr.GetAttribute(sName);
			return ReadBool( sValue, bDefaultValue);
		}
		catch (System.ArgumentNullException)
		{
			return bDefaultValue;
		}
	}
	
	/**
	 *	Return the month and the year with the days number as parameter
	 **/
	public static string [] GetMonthYearTextOfDate(int nDate)
	{
		LangManager lang = LangManager.GetInstance();
		
		string [] sRet = new string[2];
		
		// nDate counts months from the first month of 1861. Example: 14 gives month key "03" and
		// year 1862.
		int nMonth = nDate % 12;
		int nYear = nDate / 12;
		
		string sMonth = string.Format("{0:00}", nMonth+1);
				
		sRet[0] = lang.GetString("str_battle_month_" + sMonth);
		sRet[1] = (1861 + nYear).ToString();
		
		return sRet;
	}
	
	public static GameDifficulty GetInverseDifficulty(GameDifficulty nDifficulty) {		
		switch (nDifficulty)
		{
		case GameDifficulty.GDiff_Easy:
			return GameDifficulty.GDiff_Hard;
		case GameDifficulty.GDiff_Hard:
			return GameDifficulty.GDiff_Easy;
		default:
			return GameDifficulty.GDiff_Medium;
		}

		
	}
	
	/*** 
	 * Return the state force from difficulty game
	 * */
	public static string GetForceTextFromDifficulty(GameDifficulty nDifficulty)
	{
		LangManager lang = LangManager.GetInstance();
		
		string sTxt = string.Empty;
		switch (nDifficulty)
		{
		case GameDifficulty.GDiff_Easy :
			sTxt = lang.GetString("str_set_weak");
			break;
		case GameDifficulty.GDiff_Medium :
			sTxt = lang.GetString("str_set_normal");
			break;
		case GameDifficulty.GDiff_Hard :
			sTxt = lang.GetString("str_set_strong");
			break;
		}
		
		return sTxt;
		
	}
	
	/** 
	 * Return the final size of an element ...
	 **/
	public static float GetRatioSize(float fEntrySize, bool bIsVertical)
	{
		return fEntrySize;
	}
	
	/** 
	 * Return the final coeff to multiply/divide a size ...
	 **/
	public static float GetRatioCoeff()
	{
		return 1.0F;
	}
	
	/**
	 * is a resize is needed
	 *
	 **/
	public static bool IsResizeNeeded()
	{
		return false;
	}
	
	/**
	 * Scale a vector to match iphone resolution
	 **/
	public static Vector3 ConvertToIPhoneResolution(Vector3 vPoint)
	{
		return vPoint;
	}
	
	/**
	 * Scale a with width to match iphone resolution
	 **/
	public static float ConvertWidthToIPhoneResolution(float fWidth)
	{
		return fWidth;
	}
	
	/**
	 * Set the texturn of a Sprite using a mainTexture in ressource rather than in atlas
	 **/
	public static void SetSpriteLoadedTexture(Sprite Sp, string sFileName)
	{
		Texture Tex = (Resources.Load(sFileName) as Texture);
	    if (Tex != null)
		{
			Sp.gameObject.renderer.material.mainTexture = Tex;
			Rect uvVec = new Rect(0, 0, 1, 1);
			Sp.SetUVs(uvVec);
		}
	}
	
	/**
	 * Return the best absolute touch position for any resolution ...
	 **/
	public static Vector2 GetTouchPosition(Vector2 vPoint, bool bMousePos)
	{	
		if (! lwRatioAdapter.MustBeStretch() && bMousePos)
		{
			Vector2 pos = (Vector2) UIManager.GetMousePosition();
			
			// Mouse coordinates are centred on a fixed 1024x768 layout, not on the actual screen.
			pos.x -= (1024/2); 
			pos.y -= (768/2); 
			
			return pos;
		}
		else
		{
			int nScreenW = Screen.width;
			int nScreenH = Screen.height;
			// Touch coordinates are centred on the screen, then scaled to 1024x768. Example: x =
			// 1280 on a 1280-wide screen gives 640, then 512.
			Vector2 vNewPoint = new Vector2(vPoint.x - nScreenW/2, vPoint.y - nScreenH/2);
			vNewPoint.y = vNewPoint.y / nScreenH * 768;
			float fWidth = (float)nScreenW;
			vNewPoint.x = vNewPoint.x / fWidth * 1024;
			
			return vNewPoint;
		}
	}
	/**
	 * Return the mouse position
	 **/
	public static Vector3 GetMousePosition()
	{
		return UIManager.GetMousePosition() ;
	}
	
	/**
	 * Return the mouse following Iphone Position
	 **/
	public static Vector3 GetIphoneMousePosition(Vector2 vPoint)
	{
		Vector3 vReturn = new Vector3(vPoint.x, vPoint.y, 0.0f);
		
		return vReturn;
	}
	/**
	 * Detroy a packedsprite
	 **/
	public static void DeletePackedSprite(ref PackedSprite Ps)
	{
		if (Ps != null)
		{
			Object.Destroy(Ps.gameObject);
			Ps = null;
		}
	}
	
	/**
	 * Detroy a packedsprite
	 **/
	public static void DeleteNetworkedPackedSprite(ref PackedSprite Ps)
	{
		if (Ps != null)
		{
			Network.Destroy(Ps.gameObject);
			Ps = null;
		}
	}
	
	/** 
	 * Set the parent of an object
	 **/
	public static void SetParentCamera(GameObject obj, GameObject Cam)
	{
		if (obj != null)
		{
			Vector3 vPos = obj.transform.localPosition;
			Vector3 vScale = obj.transform.localScale;
			// Local position and scale are saved before reparenting and then restored, so the
			// object keeps the same offset under the camera.
			obj.transform.parent = Cam.transform;
			obj.transform.localScale = vScale;
			obj.transform.localPosition = vPos;
		}
	}
	
	/**
	 * Set Iphone/Ipad screen resolution
	 **/
	public static void SetIphoneCamera()
	{
		Camera mainCamera = Camera.mainCamera ;
		float screenWidth = (float)Screen.width ;
		float screenHeight = (float)Screen.height ;

		float ratioX = (screenWidth/1024.0f) ;
		float ratioY = (screenHeight/768.0f) ;

			mainCamera.transform.localScale = new Vector3(ratioX, ratioY, 1.0f) ;
	}
	
	/**
	 * Translate a point in a local position
	 **/
	public static void TranslateInLocal(Transform Tr, Vector3 vTrans)
	{
		Tr.localPosition += vTrans;
	}
	
	/**
	 * Get Screen Width of the super camera ...
	 **/
	public static float GetSuperCameraScreenWidth()
	{
		return SuperCamera.ScreenSize.width; 
	}
	/**
	 * Get Screen Height of the super camera ...
	 **/
	public static float GetSuperCameraScreenHeight()
	{
		return SuperCamera.ScreenSize.height; 
	}
	
	
	/**
	 * Return the resolution of a variable resolution
	 **/
	public static float GetIphoneWidth()
	{
		if (Screen.width <= 1024)
			return 1024;
			
		return 1024;
	}
	
	
	/**
	 * return true if the resolution is an iphone 3GS resolution (480 wide or less)
	 **/
	public static bool Is3GsResolution()
	{
		return (Screen.width <= 480);
	}
	
	/**
	 * return true if the resolution is an Iphone resolution
	 **/
	public static bool IsIphoneResolution()
	{
		return (Screen.width < 1024 || Screen.width == 1136) ;
	}
	
	public static IEnumerator LoadTextureFromExternal(Sprite pSprite, string sFileName) {
		return LoadTextureFromExternal(pSprite, sFileName, ".jpg", 1024, 768);
	}
	
	public static IEnumerator LoadTextureFromExternal(Sprite pSprite, string sFileName, string sExtension, int nWidth, int nHeight){
		
		string path = sFileName;
		
		Texture2D texture = null;
		// On iPhone the extension argument is ignored, ".jpg" is forced and the External folder is
		// not used.
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			texture = new Texture2D(nWidth, nHeight, TextureFormat.RGB565, false);
			path = "file://" + Application.dataPath + "/../" + path + ".jpg";
		} else {
			texture = new Texture2D(nWidth, nHeight, TextureFormat.RGB24, false);
			path = "file://" + Application.dataPath + "/../External/" + path + sExtension;
		}
		// Bilinear filtering is used only when the camera screen is narrower than 1024.
		texture.filterMode = SuperCamera.ScreenSize.width < 1024 ? FilterMode.Bilinear : FilterMode.Point;
		
		Debug.Log("Loading image at location : " + path);
		WWW download = new WWW(path);
		yield return download;

		if(string.IsNullOrEmpty(download.error)) {
			download.LoadImageIntoTexture(texture);
			pSprite.gameObject.renderer.material.mainTexture = texture;
			pSprite.SetUVs(new Rect(0, 0, 1, 1));
			pSprite.SetColor(Color.white);
			download.Dispose();
			download = null;
			System.GC.Collect();
		}
		else
		{
			Debug.LogWarning("Texture " + path + " not found !");
		}
	}
	
	public static string LoadEncryptedTextFile(string sPath) {
		RC4 mRc4 = new RC4();
		byte [] bResult = LoadBinaryFile(sPath, ".enc");
		
		if (bResult == null) {
			Debug.LogWarning("Unable to load " + sPath + ".enc");
			return string.Empty;
		}
		
		string decrXML = mRc4.EncryptToString(bResult);
		if (!string.IsNullOrEmpty(decrXML)) {
			// 65279 is the byte order mark character; dropping it lets XML parsing start at the
			// first tag.
			if (decrXML[0].GetHashCode() == 65279) {
				decrXML = decrXML.Substring(1);
			}
		}
		return decrXML;
	}
	
	private static byte [] LoadBinaryFile(string sFileName, string extension){
		byte [] bResult = null;
		
		string sPath = "jar:file://" + Application.dataPath + "!/assets/"+ sFileName + extension;
		
		Debug.Log("LOADING ... " + sPath);
		
		WWW reader = new WWW(sPath);
		// Busy-waits until the read ends, blocking the calling thread; the path form targets files
		// packed inside an Android package.
		while (!reader.isDone) {}
		bResult = reader.bytes;
		reader.Dispose();
		
		return bResult;
	}
	
	/**
	 * get an String attribute from an XMLReader
	 **/
	static public string GetXmlAttribute(System.Xml.XmlReader xr, string sAttribute, string sDefault)
	{
		string value;
		try
		{
			value = xr.GetAttribute(sAttribute);
			if (value == null || value == string.Empty)
			{
				return sDefault;
			}
			else
				return value;
		} 
		catch { return sDefault;}
	}
	
	/**
	 * Decode the Text from Xml to use localizedtext and and handler
	 * ex : #TEXTID#@ => localize text
	 * ex : ####@@PLAYER_1.str_firname;PLAYER_1.str_lasttname@
	 **/
	public static string DecodeText(string sTxt)
	{
		// Part 0 is the text ID to localize. Each later part of the form "token;ID" replaces token
		// with the localized ID, or with the ID itself when no translation exists.
		string[] sTab = sTxt.Split(new string[] {"#"}, System.StringSplitOptions.None);
		
		LangManager lang = LangManager.GetInstance();
		
		string result = lang.GetString(sTab[0]);
		
		for (int i = 1 ; i < sTab.Length ; ++i)
		{
			string[] sTokenAndId = sTab[i].Split(new string[] {";"}, System.StringSplitOptions.None);
				if (sTokenAndId.Length >= 2)
				{
					string sReplacement = lang.GetString(sTokenAndId[1]);
					
					if (sReplacement == null || sReplacement == string.Empty)
					{
						sReplacement = sTokenAndId[1];
					}
					
					result = result.Replace(sTokenAndId[0], sReplacement);
				}
		}
		
		return result;
	}
	
	/**
	 * rescale the camera according to the new aspect ratio ...
	 **/
	public static void RescaleCamera(float fWidth, float fHeight)
	{
		Camera cam = Camera.mainCamera;
		
		// The orthographic size is set before SetCamera is called on child sprites, then lowered
		// by one unit afterwards.
		cam.orthographicSize = fHeight/2.0f;
		
		float fRatioX = 1.0f;
		float fRatioY = 1.0f;
		
			fRatioX = fWidth / 1024.0f;
			fRatioY = fHeight / 768.0f;
			
		Vector3 newScale = new Vector3(fRatioX, fRatioY, 1);
		Debug.Log("#### Applying scale " + newScale + " to the camera.");
		cam.transform.localScale = newScale;
		 foreach(SpriteRoot sr in cam.GetComponentsInChildren<SpriteRoot>())
		 {
			sr.SetCamera();
		}
			
		Debug.Log("#### Applying orthographicSize " + (fHeight/2.0f - 1));
		cam.orthographicSize = fHeight/2.0f - 1;
	}
	
	/**
	 *	Set a texture and resize according to max dim size ...
	 **/
	public static void SetPictures(Sprite Spr, Texture2D Tex, float fMaxSize)
	{
		// display sprite ...
		Spr.gameObject.SetActiveRecursively(true);
		
		
		Spr.SetTexture(Tex);
		
		float fWidth = Tex.width;
		float fHeight = Tex.height;
		
		// Keeps the aspect ratio with the longer side set to fMaxSize. Example: a 200x100 texture
		// with max 50 gives 50x25.
		if (fWidth > fHeight)
		{
			Spr.SetSize(fMaxSize, fMaxSize/fWidth*fHeight);
		}
		else
		{
			Spr.SetSize(fMaxSize/fHeight*fWidth, fMaxSize);
		}
		
		Rect uvVec = new Rect(0, 0,  1, 1);
		Spr.SetUVs(uvVec);
	}
	
	
	/**
	 *	return true if nValue is content in array
	 **/
	public static bool IsArrayContains(int [] array, int nValue)
	{
		for (int i = 0 ; i < array.Length ; i++)
		{
			if (array[i] == nValue)
				return true;
		}
		
		return false;
	}
	
	/** 
	 *	Set The delegate of a button and the key of the player ...
	 **/
	public static void SetBtnDelegate(UIButton Btn, EZValueChangedDelegate OnChange, object data)
	{
		if (Btn != null)
		{
			Btn.SetValueChangedDelegate(OnChange);
			Btn.data = data;
		}
	}
	
	public static void EnableBtn(UIButton Btn, bool bEnable)
	{
		if (Btn != null)
		{
			Btn.SetControlState( bEnable ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
		}
	}
	
	/**
	 *	Set a sprite and all childs active ... ( h/o s )
	 **/
	public static void SetBtnActive(UIButton Btn, bool bActive)
	{
		if (Btn != null)
		{
			Btn.gameObject.SetActiveRecursively(bActive);
		}
	}
	
	public static void SetButtonStateAndTextActive(UIActionBtn Btn, bool bActive)
	{
		if (Btn != null)
		{
			Btn.SetControlState( bActive ? UIButton.CONTROL_STATE.NORMAL : UIButton.CONTROL_STATE.DISABLED);
		
			SpriteText text = Btn.gameObject.GetComponentInChildren<SpriteText>();
			if (text != null)
			{
				text.SetColor(bActive ? Color.white : new Color(1,1,1, 0.5f));
			}
		}
	}
	
	/**
	 * Play the blick anim of the stars counter ... 
	 */
	public static void PlaySuperSpriteAnimAtFrame(SuperSprite SS, string sAnim, int nFrame)
	{
		for (int i = 0 ; i < SS.animations.Length ; ++i)
		{
			if (SS.animations[i].name == sAnim)
			{
				// Only -1 is handled: the animation is played and its last sprite is jumped to its
				// final frame. Any other frame value does nothing.
				if (nFrame == -1)
				{
					// Play and Terminate the Mouth anims
					SS.PlayAnim(sAnim);
					int nIndex = SS.animations[i].spriteAnims.Length-1;
					UVAnimation uvAnim = SS.animations[i].spriteAnims[nIndex].anim;
					int nLastFrame = uvAnim.GetFrameCount()-1;
					SS.animations[i].spriteAnims[nIndex].sprite.PlayAnim(SS.animations[i].spriteAnims[nIndex].animName, nLastFrame);
				}
				
				return;
			}
		}
	}
	
	public static void UpdatePageButton(UIButton PreviousBtn, UIButton NextBtn, int nMin, int nMax, int nActual)
	{
		PreviousBtn.gameObject.SetActiveRecursively(( nActual > nMin ) );
		NextBtn.gameObject.SetActiveRecursively( ( nActual < nMax ) );
	}
	
	public static bool IsLowResolution() {
		return IsIphoneResolution() || Application.platform == RuntimePlatform.Android;
	}
}
