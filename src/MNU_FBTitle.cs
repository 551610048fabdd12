/*
 * An empty subclass that inherits all of MNU_Common's behavior unchanged.
 */
using UnityEngine;

public class MNU_FBTitle : MNU_Common {

}
