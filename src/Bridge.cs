/*
 * Represents a bridge sprite whose walkable surface is read from mask textures, one per damage
 * state. Start builds a rectangle from the first mask, sets depth from height and finds the two
 * gate markers. Hit advances the damage state and its animation, and the state also picks the mask
 * that IsOnBridge and GetSafeNearestPoint sample. The gate queries place a position against the
 * left and right gates, and they answer only while the bridge is in its normal state.
 */
using UnityEngine;

[RequireComponent(typeof(PackedSprite))]
public class Bridge : MonoBehaviour
{
        /// <summary>
        /// Margin in mask pixels at each end, where GetSafeNearestPoint does not search.
        /// </summary>
        public const int SAFE_OFFSETX = 20;
	
        public PackedSprite m_Ps;
		public PackedSprite m_PsRenfort;
        public bool m_bIsBreakable;
        /// <summary>
        /// One mask per state, indexed by the state value; black pixels mark the walkable surface.
        /// </summary>
        public Texture2D[] m_texture2DArray = new Texture2D[3];
		public float m_fZWhenBroken = -1.0f;

		private float m_fYScale = 1.0f;
		private BRIDGE_State	m_State;
        private Rect	m_TextureRect;
		private BridgeGate	m_Gate;

        void Start()
        {
                m_State = BRIDGE_State.BRI_NORMAL;
                m_TextureRect = new Rect();
                if (m_texture2DArray[0] != null)
                {
                        // The rect takes the mask's size, with its height scaled by m_fYScale,
                        // centered on the sprite's local position, so local points map onto mask
                        // pixels.
                        m_TextureRect.width = m_texture2DArray[0].width;
                        m_TextureRect.height = m_texture2DArray[0].height*m_fYScale;
                        m_TextureRect.x = m_Ps.transform.localPosition.x - m_TextureRect.width / 2;
                        m_TextureRect.y = m_Ps.transform.localPosition.y - m_TextureRect.height  / 2;
                }

                if (m_Ps != null)
                {
                        Vector3 vScale = m_Ps.transform.localScale;
                        vScale.y = m_fYScale;
                        m_Ps.transform.localScale = vScale;
                }

                Vector3 vPos = m_Ps.transform.localPosition;
                // Depth grows with height: y 100 and sprite height 60 give z = 500 + 160 / 2 =
                // 580.
                vPos.z = 500.0f + (vPos.y + m_Ps.height) / 2.0f;
                m_Ps.transform.localPosition = vPos;

                SetGate();
        }

        public void
        Destroy()
        {
                if (m_Ps != null)
                {
                        Destroy(m_Ps.gameObject);
                        m_Ps = null;
                }

				if( m_PsRenfort != null )
				{
					Destroy( m_PsRenfort.gameObject );
					m_PsRenfort = null;
				}

                m_texture2DArray = null;
                m_Gate = null;
        }

        public void
        Hit()
        {
                if (m_bIsBreakable == true)
                {
                        // Each hit moves the state one step, capped at BRI_BROKEN2; once capped,
                        // further hits do nothing.
                        BRIDGE_State state = (BRIDGE_State)(Mathf.Min((int)m_State + 1, (int)BRIDGE_State.BRI_BROKEN2));
                        if (state != m_State)
                        {
                                m_State = state;
                                if (m_Ps != null)
                                {
										// The animation index equals the state value, so the
										// sprite animations have to follow the state order.
										m_Ps.PlayAnim( (int)m_State );
                                }
								if( m_PsRenfort != null )
								{
										m_PsRenfort.PlayAnim( (int)m_State );
								}

								if( m_State == BRIDGE_State.BRI_BROKEN &&
									m_fZWhenBroken != -1.0f &&
									m_Ps != null )
								{
										Vector3 vTmpPos = m_Ps.transform.localPosition;
										vTmpPos.z = m_fZWhenBroken;
										m_Ps.transform.localPosition = vTmpPos;
								}
                        }
                }
        }

        // Input vPos is supposed to be relative to bridge's center
        public OnBridgeState
        IsOnBridge(Vector2 vPos)
        {
                if (m_TextureRect.Contains(vPos) && m_texture2DArray.Length > (int)m_State)
                {
                        // Converts to mask pixels, with y divided by m_fYScale to undo the
                        // vertical scale; with rect x at -100, a point at x -40 reads column 60.
                        int x = (int)(vPos.x - m_TextureRect.x);
                        int y = (int)((vPos.y - m_TextureRect.y) / m_fYScale);

                        if (m_texture2DArray[(int)m_State] != null)
                        {
                                // A black pixel means on the bridge; any other pixel inside the
                                // rect counts as behind it.
                                return (m_texture2DArray[(int)m_State].GetPixel(x, y) == Color.black) ? OnBridgeState.Bri_IsOn : OnBridgeState.Bri_IsBehind;
                        }
                }
                return OnBridgeState.Bri_NotOn;
        }

		public bool
		GetSafeNearestPoint( ref Vector2 vPos )
		{
				if (m_TextureRect.Contains( vPos ) && m_texture2DArray.Length > (int)m_State)
				{
						int x = (int)(vPos.x - m_TextureRect.x);
						int y = (int)((vPos.y - m_TextureRect.y) / m_fYScale);

						int yDown = y;
						int yUp = y;
						if( x > SAFE_OFFSETX && x <= m_TextureRect.width-SAFE_OFFSETX )
						{
								// Scans the column down and then up from the point, looking for
								// the nearest black pixel in each direction.
								while( yDown >= 0 && m_texture2DArray[(int)m_State].GetPixel(x, yDown) != Color.black )
								{
										--yDown;
								}
								while( yUp < m_TextureRect.height && m_texture2DArray[(int)m_State].GetPixel(x, yUp) != Color.black )
								{
										++yUp;
								}

								int nDeltaDown = (yDown >= 0)? y - yDown: -1;
								int nDeltaUp = (yUp < m_TextureRect.height)? yUp-y: -1;
								// The closer pixel wins, and a tie goes up: from row 30 with black
								// at 25 and 38, the distances are 5 and 8, so row 25 is used and
								// converted back to local y.
								if( nDeltaDown != -1 &&
									(nDeltaDown < nDeltaUp || nDeltaUp == -1) )
								{
										vPos.y = yDown * m_fYScale + m_TextureRect.y;
										return true;
								}
								else if( nDeltaUp != -1 )
								{
										vPos.y = yUp * m_fYScale + m_TextureRect.y;
										return true;
								}
						}
				}
				return false;
		}

        public BRIDGE_State
        GetState()
        {
                return m_State;
        }

        void
        SetGate()
        {
                if (m_Ps != null)
                {
                        // The gate is created even if no marker is found, and then its positions
                        // stay at zero.
                        m_Gate = new BridgeGate();
                        SphereCollider[] sphereArray = m_Ps.gameObject.GetComponentsInChildren<SphereCollider>();
                        for (int nIdx = 0; nIdx < sphereArray.Length; ++nIdx)
                        {
                                if (sphereArray[nIdx].name == "LeftGate")
                                {
                                        m_Gate.GateLeft = sphereArray[nIdx].transform.localPosition + m_Ps.transform.localPosition;
                                        // Gate positions are marker offsets added to the sprite
                                        // position; the distance is the radius of whichever marker
                                        // is read last.
                                        m_Gate.fDistance = sphereArray[nIdx].radius;
                                }
                                else if (sphereArray[nIdx].name == "RightGate")
                                {
                                        m_Gate.GateRight = sphereArray[nIdx].transform.localPosition + m_Ps.transform.localPosition;
                                        m_Gate.fDistance = sphereArray[nIdx].radius;
                                }
                        }
                }
        }

        public Vector2
        GetGatePos(GATE_TYPE Gt)
        {
                if (m_Gate != null)
                {
                        switch( Gt )
                        {
                                case GATE_TYPE.GateLeft:
                                        return m_Gate.GateLeft;
                                case GATE_TYPE.GateRight:
                                        return m_Gate.GateRight;
                        }
                }
                return Vector2.zero;
        }

        public float
        GetGateDistance()
        {
                if (m_Gate != null)
                {
                        return m_Gate.fDistance;
                }
                return -1.0f;
        }

        public bool
	IsInBridgeGate(Vector2 vPos, ref RiverSide rSide)
        {
                // The band check uses only the left gate's Y, so both gates are assumed level; a
                // broken bridge (either broken state) lets no gate be crossed.
                if (m_Gate != null && GetState() == BRIDGE_State.BRI_NORMAL &&
                        vPos.y >= m_Gate.GateLeft.y - m_Gate.fDistance &&
                        vPos.y <= m_Gate.GateLeft.y + m_Gate.fDistance)
                {
                        // Along x the band splits into five zones bounded at plus or minus
                        // fDistance around each gate. With the left gate at 0, the right gate at
                        // 200 and distance 10, x -15 is Left, 5 is GateLeft, 100 is OnBridge, 195
                        // is GateRight and 215 is Right. rSide is left unchanged when false is
                        // returned.
                        if (vPos.x < m_Gate.GateLeft.x - m_Gate.fDistance)
                        {
                                rSide = RiverSide.RS_Left;
                        }
                        else if (vPos.x < m_Gate.GateLeft.x + m_Gate.fDistance)
                        {
                                rSide = RiverSide.RS_GateLeft;
                        }
                        else if (vPos.x < m_Gate.GateRight.x - m_Gate.fDistance)
                        {
                                rSide = RiverSide.RS_OnBridge;
                        }
                        else if (vPos.x < m_Gate.GateRight.x + m_Gate.fDistance)
                        {
                                rSide = RiverSide.RS_GateRight;
                        }
                        else
                        {
                                rSide = RiverSide.RS_Right;
                        }
                        return true;
                }
                return false;
        }

	public bool
	IsUp(Vector2 vPos)
	{
		// Compares only with the left gate's height, and needs the gate that Start creates.
		return (vPos.y >= m_Gate.GateLeft.y);
	}
}
