/*
 * A quest that counts kills up from zero toward killNum. Awake zeroes count, builds the message
 * and registers rewards through InitTreasures. Start loads saved progress, which can replace
 * count. Each KILL_QUEST event adds one kill, and the quest resolves on the event that makes count
 * equal killNum.
 */
using UnityEngine;
using System.Collections;

public class KillQuest : GameQuest 
{
    [SerializeField]
    private int killNum;
	
	private bool resolved;
	private int count;
	private string message;

	// Use this for initialization
	void Awake () 
	{
		count = 0;
		message = Singleton<GameManager>.Instance.StrFactory.GetString("MSG_KILL_QUEST", killNum.ToString());
		InitTreasures();
	}
    
    void Start()
    {
        // Load info
        Singleton<GameManager>.Instance.LoadQuestProgress(this);
    }
	
	// Interface implementation

	public override void ResolveQuest(QuestType type, Hashtable ht = null)
    {
		// The table is not read, so every KILL_QUEST event counts as exactly one kill.
		if(type == QuestType.KILL_QUEST)
        {
            count++;
            // This is an equality test, so a count loaded or set above killNum does not resolve on
            // later kills.
            if(killNum == count)
                ResolveQuest(true); // Complete quest
        }
    }
    
    public override void ResolveQuest(bool verbose = false)
    {
        resolved = true;
        if(verbose) Singleton<GameManager>.Instance.PushNotifMessage(message + " Complete!");
        Singleton<GameManager>.Instance.ValidateReward(index);
    }
    
    public int Count
    {
        get { return count; }
        set { count = value; }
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
        // For example, 3 kills of 10 give "3/10".
        return count.ToString() + "/" + killNum.ToString();
    }
    
    public override string GetProgressString()
    {
        return count.ToString();
    }
    
    public override void LoadProgressString(string progress)
    {
        count = int.Parse(progress);
    }
    
    public override float GetProgress()
    {
        // For example, 3 of 10 gives 0.3.
        return (float)count/(float)killNum;
    }
}
