/*
 * A MonoBehaviour type that declares no fields or methods of its own.
 */
using UnityEngine;

public class EndPopup : MonoBehaviour
{
		
}
