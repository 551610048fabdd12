/*
 * Moves a horse sprite along x at a constant speed from the start point set in SetInfos,
 * recomputing its position from elapsed time each frame rather than adding up steps. Nothing
 * happens until SetInfos provides the map. The object is destroyed through the network once the
 * river check reports death or it passes the map edge in its direction.
 */
using UnityEngine;

public class Horse : MonoBehaviour 
{
    private BattleField map;
    private Vector3 start;
    private float startTime;
    private float stopX;
    private float speed;
    private bool goToRight;
	
	void Start() 
    {
    }
	
	void Update() 
    {
        if(map != null)
        {
            float time = Time.time - startTime;
            float distance = time * speed;
            Vector3 pos = start;
            pos.x += goToRight ? distance : -distance;
            gameObject.transform.localPosition = pos;
            Vector2 pos2d = pos;
            bool dead = map.ResolveTheRiver(ref pos2d, false) == MapReactor.MapR_Dead;
            if(dead || (goToRight && pos.x > stopX) || (!goToRight && pos.x < stopX))
                GameSingleton.DestroyNetworkObject(gameObject);
        }
	}

    public void SetInfos(Vector3 vScale, BattleField map, Vector3 vStart, bool bGoToRight, float fSpeed)
    {
        this.gameObject.transform.localScale = vScale;
        this.map = map;
        this.start = vStart;
        this.startTime = Time.time;
        this.goToRight = bGoToRight;
        this.stopX = this.goToRight ? Regiment.GetMapMaxX() : Regiment.GetMapMinX(); 
        this.speed = fSpeed;
    }
}
