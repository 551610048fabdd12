using UnityEngine;
using System.Collections;

/// <summary>
/// Builds a resizable frame from nine sprites, frames 0–8 of spritePrefab, in a 3×3 grid around the
/// size. Corners keep their size, edges stretch along one axis and the centre stretches along both.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class PanelSkin : MonoBehaviour {
	private ArrayList m_Sprites; // les 9 sprites;
	public Camera RenderCamera;
	public PackedSprite spritePrefab;	
	private Vector3 m_vSize;
	private Vector3 m_vCenter;

	// Use this for initialization
	void Start () {
		// on crée les 9 sprites;
		m_Sprites = new ArrayList(9);
		// on récups la boxcollider :
		BoxCollider bc = GetComponent<BoxCollider>();
		if(bc == null) {
			Debug.LogWarning("PanelSkin : Need a Box Collider to size the skin !");
			m_vSize = new Vector3(100,100,1); // default
			m_vCenter = Vector3.zero;
		} else {
			m_vSize = bc.size;
			m_vCenter = bc.center;
		}
		
		for(int i=0; i<9; i++) {
			PackedSprite sprite = Object.Instantiate(spritePrefab) as PackedSprite;			
			sprite.transform.parent = transform;
			sprite.transform.localPosition = Vector3.zero;
			sprite.transform.localScale = Vector3.one;
			
			
			// Each sprite is frozen on frame i, so it always shows one fixed piece.
			sprite.PlayAnim(0, i);
			sprite.PauseAnim();
			
			sprite.renderCamera = RenderCamera;
			
			sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT);
			sprite.SetBleedCompensation(0.5f, 0.5f); // avoid problems with borders
			sprite.Hide(true); // hide as we will call skin

			m_Sprites.Add(sprite);			
		}
		
		
		Invoke("Skin", 0.01f);// wait till the PS are loaded (litle trick to avoid bug with Art PackedSprite)
		
	}
	
	void SetSpritePos(PackedSprite sprite, Vector3 vPos) {
		sprite.transform.localPosition = vPos;
	}
	
	public void Skin() {
		// Calls made before Start do nothing, because Start schedules its own Skin.
		if(m_Sprites == null) return;
		int total_width = (int)m_vSize.x;  // cast to int to fit perfectly the skin on the grid
		// Clearing the low bit keeps the half size whole. For example, 101 becomes 100 and the
		// centre is 50.
		total_width &= ~1; // !important avoid uncentered skin
		
		int total_height = (int)m_vSize.y;
		total_height &= ~1;

		float centreX = total_width*0.5f;
		float centreY = total_height*0.5f;
		
		Vector3 pos;
		// on positionne les sprites
		Vector3 vBase = new Vector3(-centreX, centreY, 0) + m_vCenter;
		pos = vBase;

		PackedSprite sprite;
		
		// 1 en haut a gauche
		sprite = m_Sprites[0] as PackedSprite;
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.BOTTOM_RIGHT);
		SetSpritePos(sprite, pos);
		// The top-left corner width is used as the border thickness on all four sides of the
		// collider.
		float ecart = sprite.width;
		// Depth differs per piece: corners at z 0, edges at z 1, centre at z 2.
		pos.z = 1;

		// 2
		sprite = m_Sprites[1] as PackedSprite;
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.BOTTOM_LEFT);
		SetSpritePos(sprite, pos);
		sprite.SetSize(total_width, sprite.height);
		
		// 3
		sprite = m_Sprites[2] as PackedSprite;
		// The right column sits at the box's right edge, shifted by the collider centre.
		float corner_centre = centreX + m_vCenter.x;
		pos = vBase;
		pos.x = corner_centre;
		pos.z = 0;

		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.BOTTOM_LEFT);
		SetSpritePos(sprite, pos);
		
		// on incremente le z	
		pos = vBase;
		pos.z = 1;

		// 4
		sprite = m_Sprites[3] as PackedSprite;
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_RIGHT); // scale from corners
		sprite.SetSize(sprite.width, total_height);
		SetSpritePos(sprite, pos);
		
		pos.z = 2;
		// 5 
		sprite = m_Sprites[4] as PackedSprite;
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT); // scale from corners
		sprite.SetSize(total_width, total_height);
		SetSpritePos(sprite, pos);
		
		// 6
		pos = vBase;
		pos.x = corner_centre;
		pos.z = 1;
		sprite = m_Sprites[5] as PackedSprite;
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT); // scale from corners
		sprite.SetSize(sprite.width, total_height);
		SetSpritePos(sprite, pos);
		
		// 7
		sprite = m_Sprites[6] as PackedSprite;
		pos.y = -centreY + m_vCenter.y;
		pos.x = vBase.x;
		pos.z = 0;
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_RIGHT);
		SetSpritePos(sprite, pos);
		
		// 8
		pos.z = 1;
		sprite = m_Sprites[7] as PackedSprite;
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT); // scale from corners
		sprite.SetSize(total_width, sprite.height);
		SetSpritePos(sprite, pos);

		// 9
		sprite = m_Sprites[8] as PackedSprite;
		pos.x = corner_centre;
		pos.z = 0;
		sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT);
		SetSpritePos(sprite, pos);
		
		// on les affiche :

		foreach(PackedSprite isprite in m_Sprites) isprite.Hide(false); // en route les sprites !

		// The collider covers the frame too. Size 200×100 with a 16 corner becomes 232×132, and
		// m_vSize stays unchanged, so repeated calls do not grow it.
		BoxCollider bc = GetComponent<BoxCollider>();

		if(bc != null) {
			Vector3 dims = m_vSize;
			dims.x += 2*ecart;
			dims.y += 2*ecart ;
			bc.size = dims;
		}
		
	}
	
	/// <summary>
	/// Start must have run first, otherwise m_Sprites is null. Only the sprites are deleted.
	/// </summary>
	public void Delete() {
		foreach(PackedSprite sprite in m_Sprites) {
			sprite.Delete();
		}
		
	}
	
	void OnDrawGizmos() {
		// on dessine notre box colider :
		BoxCollider bc = GetComponent<BoxCollider>();
		if(bc != null) {
			Gizmos.DrawWireCube(bc.transform.position + bc.center, bc.size);
		}
	}
	
	// ### SOME PUBLIC FUNCTIONS
	public void SetSize(Vector3 vSize) {
		m_vSize = vSize; Skin();
	}
	
	public Vector3 GetSize() {
		return m_vSize;
	}
	
	
	/** Return the size of one corner, useful
	to deduce size of text which can be displayed
	into the skin
	*/
	public Vector2 GetCornerSize() {
		Vector2 sz = Vector2.zero;
		
		// Returns zero until Start has created the sprites.
		if(m_Sprites == null) return sz; // sprites not already initialized
		PackedSprite sprite = m_Sprites[0] as PackedSprite;
		
		sz.x = sprite.width;
		sz.y = sprite.height;
		
		return sz;
	}
}
