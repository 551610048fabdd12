/*
 * Holds an enemy count; Destroy zeroes it, UpdateActions does nothing.
 */
using UnityEngine;

public class EnemyActionsArray
{
	protected int	m_nEnemyCount = 0;
	
	public EnemyActionsArray()
	{
	}
	
	public virtual void Destroy()
	{
		m_nEnemyCount = 0;
	}

	public virtual void UpdateActions()
	{

	}
}
