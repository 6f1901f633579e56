/*
 * Abstract base for quest components. Subclasses must supply resolution and the message, and may
 * override the progress methods, whose defaults return an empty string or zero. InitTreasures is
 * called from subclass Awake. It turns each TileTreasure on the same GameObject into a
 * TreasureCommand and then registers the quest with GameManager as a reward.
 */
using UnityEngine;
using System.Collections;

public abstract class GameQuest : MonoBehaviour 
{
	public TreasureCommand[] treasures;
	[HideInInspector]
	public string iconSprite;
	[HideInInspector]
	public int index;
	
	public abstract void ResolveQuest(QuestType type, Hashtable ht = null);
	public abstract void ResolveQuest(bool verbose = false);
	public abstract bool IsResolved();
	public abstract string GetMessage();
    
    public virtual string GetProgressString()
    { return string.Empty; }
    
    public virtual void LoadProgressString(string progress)
    { }
    
    public virtual string GetProgressMessage()
    { return string.Empty; }
    
    public virtual float GetProgress()
    { return 0f; }
	
	// Init game quest
	public void InitTreasures()
    {
        TileTreasure[] treasureArray = GetComponents<TileTreasure>();
        // With no TileTreasure components, treasures keeps whatever array it already had.
        if(treasureArray.Length > 0)
        {
            treasures = new TreasureCommand[treasureArray.Length];
            for(int i = 0; i < treasureArray.Length; i++)
            {
                treasures[i] = TreasureCommandResolver.GetCommand(treasureArray[i].CommandName, treasureArray[i].ParamList);
            }
        }
        Singleton<GameManager>.Instance.AddReward(this);
    }
}
