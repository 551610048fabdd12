using UnityEngine;

/// <summary>
/// Rescales child buttons, texts and sprites once, in Awake. It does nothing when
/// Tools.IsResizeNeeded() returns false.
/// </summary>
public class AutoRescale : MonoBehaviour
{
	public bool bIsOnlyBkg;
	public bool bIsReplacePoint;
	public string[] ResizeSpriteArray = new string[0];
	
	private void Awake()
	{
		if( !Tools.IsResizeNeeded() ) return;
				
		UIActionBtn[] btnArray = GetComponentsInChildren<UIActionBtn>();
		SpriteText[] textArray = GetComponentsInChildren<SpriteText>();
		PackedSprite[] spriteArray = GetComponentsInChildren<PackedSprite>();
		
		// si le game object n'est qu'un back ground
		if( bIsOnlyBkg ) resizeSprite();
		//----------------------------------------- BUTTON
		foreach( UIActionBtn btn in btnArray )
		{	
			// Important, sinon le height et width sont override
			btn.pixelPerfect = false;	
			
			// Height passes true and width passes false to GetRatioSize, so each axis is scaled by
			// its own ratio.
			btn.height 	= Tools.GetRatioSize(btn.height, true);
			btn.width 	= Tools.GetRatioSize(btn.width, false);
			
		}
		
		//------------------------------------------ TEXT
		foreach( SpriteText text in textArray )
		{
			// The character size is scaled with the height flag, the same way as button heights.
			float characterSize = Tools.GetRatioSize(text.characterSize, true);
			
			text.pixelPerfect = false;
			// The size is applied through SetCharacterSize and also stored in the field, so later
			// reads see the scaled value.
			text.SetCharacterSize(characterSize);			
			text.characterSize = characterSize;
		}
		
		//------------------------------------------ SPRITE
		foreach( PackedSprite sprite in spriteArray )
		{
			// Important, sinon la position et width sont override
			sprite.pixelPerfect = false;	
			
			// on enleve le background pour ne pas le restaler
			if( bIsOnlyBkg )
			{
				sprite.transform.position = Tools.ConvertToIPhoneResolution(sprite.transform.position);
				
				// un report de tests sur les autres sprites qui ne sont pas des back ground
				foreach( string sName in ResizeSpriteArray)
				{
					// Only sprites whose name exactly matches an entry get a new width. Their
					// position is converted either way.
					if( sName == sprite.name) sprite.width = Tools.ConvertWidthToIPhoneResolution(sprite.width);
				}
			}
		}
		
		// The tag search covers the whole scene, not only children of this object.
		if( bIsReplacePoint )
		{
			GameObject[] posArray = GameObject.FindGameObjectsWithTag("PointPosition");
			foreach( GameObject go in posArray )
			{
				go.transform.position = Tools.ConvertToIPhoneResolution(go.transform.position);
			}
		}

	}
	
	private void Start()
	{
	}
	
	private void Update()
	{	
	}
	
	void resizeSprite()
	{
		// Only the first Sprite found among the children is resized. If none is found, nothing
		// changes.
		Sprite sprite = GetComponentInChildren<Sprite>();
		
		// on a forcément un sprite dans un object qui n'est qu'un back ground
		if(sprite != null) sprite.width = Tools.ConvertWidthToIPhoneResolution(sprite.width);
	}
	
	

}
