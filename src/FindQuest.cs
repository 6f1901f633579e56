/*
 * A quest that counts down from itemNum as matching items turn up and completes once the count
 * reaches zero or below. Awake sets count to itemNum, builds the message and registers rewards
 * through InitTreasures. Start then asks GameManager to load saved progress, which can overwrite
 * count through LoadProgressString. ResolveQuest with a FIND_QUEST table both decrements and
 * checks for completion, while CheckQuestItem only decrements.
 */
using UnityEngine;
using System.Collections;

public class FindQuest : GameQuest
{
	public int itemNum;
	public string itemName;
	
	private bool resolved;
	private int count;
	private string message;

	// Use this for initialization
	void Awake () 
	{
		// count holds the items still to find, so found items are itemNum minus count.
		count = itemNum;
		message = Singleton<GameManager>.Instance.StrFactory.GetString("MSG_FIND_QUEST", itemNum.ToString(), itemName);
		InitTreasures();
	}

    void Start()
    {
        // Load info
        Singleton<GameManager>.Instance.LoadQuestProgress(this);
    }
	
	public void CheckQuestItem(string item)
    {
        if(item == itemName)
            count--;
    }
    
    public int Count
    {
        get { return count; }
        set { count = value; }
    }
	
	// Interface implementation

	public override void ResolveQuest(QuestType type, Hashtable ht = null)
    {
		if(type == QuestType.FIND_QUEST && ht != null)
        {
            // A table with no "itemName" key yields null here, which matches no non-null itemName.
            if(itemName == (string)ht["itemName"])
                count--;
            
            // A count already driven to zero or below by CheckQuestItem or a loaded value completes
            // too.
            if(count <= 0)
                ResolveQuest(true); // Complete quest
        }
    }
    
    public override void ResolveQuest(bool verbose = false)
    {
        resolved = true;
        if(verbose) Singleton<GameManager>.Instance.PushNotifMessage( message + " Complete!");
        Singleton<GameManager>.Instance.ValidateReward(index);
    }
    
    public override bool IsResolved()
    {
        return resolved;
    }
	
	public override string GetMessage()
    {
        return message;
    }
    
    public override string GetProgressMessage()
    {
        // For example, itemNum 5 and count 3 give "2/5".
        return (itemNum - count).ToString() + "/" + itemNum.ToString();
    }
    
    public override string GetProgressString()
    {
        return count.ToString();
    }
    
    public override void LoadProgressString(string progress)
    {
        // int.Parse throws on text that is not an integer.
        count = int.Parse(progress);
    }
    
    public override float GetProgress()
    {
        // For example, itemNum 4 and count 1 give 3/4 = 0.75.
        return (float)(itemNum - count)/(float)itemNum;
    }
}
