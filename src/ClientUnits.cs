/*
 * Client-side visual of one unit. It finds its sprite and a child sprite named "Selection", and
 * builds a row of life squares over the unit. Init must run before Hit or KillUnit, since both use
 * the life info Init creates. Hit recolours the squares and, at zero life, hides them and detaches
 * the unit through KillUnit.
 */
using UnityEngine;

public class ClientUnits : MonoBehaviour 
{
	public PackedSprite m_Ps;
	public PackedSprite m_PsSelection;
	
	LifeInfo m_Lifeinfo;
	
	public ClientUnits()
	{
	}
	
	public void Init()
	{
		m_Ps	= GetComponent<PackedSprite>();
		InitPsSelection();
		InitLifeInfo(4);
	}
	
	public	void	OnDestroy()
	{
		m_Ps	= null;
		
		GameObject.Destroy(m_PsSelection);

		if(m_Lifeinfo != null)
		{
			m_Lifeinfo.Destroy();
			m_Lifeinfo	= null;
		}
	}
	
	public	void	InitPsSelection()
	{
		m_PsSelection	= null;
		
		// Takes the first child sprite named "Selection" and hides it; if there is none the field
		// stays null and the selection calls do nothing.
		PackedSprite[] childs	= gameObject.GetComponentsInChildren<PackedSprite>();
		foreach (PackedSprite child in childs)
    	{
			if(child.name == "Selection")
			{
				m_PsSelection	= child;
				m_PsSelection.gameObject.SetActiveRecursively(false);
				return;
			}
    	}
	}

	// nLifeMax is 4 for 4 square units, 2 for 2 square units
	public	void	InitLifeInfo(int nLifeMax)
	{
		BattleAssetHolder	assetHolder	= BattleSingleton.Instance.AssetHolder;

		m_Lifeinfo 			= new LifeInfo();
		m_Lifeinfo.nLife	= nLifeMax;
		m_Lifeinfo.nLifeMax	= nLifeMax;

		float	fYStart		= 24; // + size of fight. fight is at 0
		// Squares are placed at minus the sprite height on z, or at -10 when there is no sprite.
		float	fZ			= (m_Ps != null) ? m_Ps.height : 10.0f;

		// Super badly optimised but it's not important for a 2 squares squads keel keel keel
		// I just hope that not to much squads had 4 squares !!!
		m_Lifeinfo.PSArray	= new PackedSprite[m_Lifeinfo.nLifeMax];
		for(int i=0; i<m_Lifeinfo.nLifeMax; i++)
		{
			m_Lifeinfo.PSArray[i]	= Object.Instantiate(assetHolder.LifeSquare) as PackedSprite;
			Vector3	vScale			= m_Lifeinfo.PSArray[i].transform.localScale;
			
			m_Lifeinfo.PSArray[i].transform.parent		    = gameObject.transform;
			m_Lifeinfo.PSArray[i].transform.localScale	    = vScale;
			
			// Squares are centered on the unit, 8 apart: four squares land at x -12, -4, 4, 12 and
			// two at -4, 4.
			float	fX									= (-((m_Lifeinfo.nLifeMax - 1.0f)/2.0f) + i) * 8.0f;
			m_Lifeinfo.PSArray[i].transform.localPosition	= new Vector3(fX, fYStart, -fZ);	
		}
	}
	
	public	void	Hit(int nLife)
	{
		if(nLife <= 0)
		{
			// All squares damaged
			for(int i=0; i<m_Lifeinfo.nLifeMax; i++)
			{
				m_Lifeinfo.PSArray[i].gameObject.SetActiveRecursively(false);	
			}
			
			KillUnit();
		}
		else
		{
			for(int i=0; i<m_Lifeinfo.nLifeMax; i++)
			{
				// With 3 life left of 4, squares 0 to 2 play animation 0 and square 3 plays
				// animation 1.
				m_Lifeinfo.PSArray[i].PlayAnim((i < nLife) ? 0 : 1);	// 0 for green, 1 for red, @see packedsprite editor
			}
		}
	}
	
	public	void	SetSelected(bool bIsSelect)
	{
		if(m_PsSelection != null)
		{
			// Selection and target share one sprite, white for selected and red for targeted, so
			// the last call decides both color and visibility.
			m_PsSelection.SetColor(Color.white);
			m_PsSelection.gameObject.SetActiveRecursively(bIsSelect);
		}
	}
	
	public	void	SetTargetted(bool bIsTarget)
	{
		if(m_PsSelection != null)
		{
			m_PsSelection.SetColor(Color.red);
			m_PsSelection.gameObject.SetActiveRecursively(bIsTarget);
		}
	}
	
	public	void	KillUnit()
	{
		// Unparenting keeps the body where it is instead of moving with the regiment; it is then
		// shifted along z by the sprite height, or 10 without one.
		gameObject.transform.parent	= null;
		
		float	fOffsetZ	= (m_Ps != null) ? m_Ps.height : 10.0f; 
		Tools.TranslateInLocal(gameObject.transform, new Vector3(0.0f, 0.0f, fOffsetZ));

		if(m_PsSelection != null)
			GameObject.Destroy(m_PsSelection.gameObject);
		
		m_Lifeinfo.Destroy();
	}
}
