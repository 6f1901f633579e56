using UnityEngine;
using System.Collections;

/// <summary>
/// Completes when both the furthest row and the furthest column reached lie at least rowNum and
/// colNum past the shared static start.
/// </summary>
public class TravelQuest : GameQuest 
{
	public int rowNum;
	public int colNum;
    [HideInInspector]
    public int rowTraveled;
    [HideInInspector]
    public int colTraveled;
    [HideInInspector]
    public bool rowReached;
    [HideInInspector]
    public bool colReached;
	
	private bool resolved;
	private string message;
	
	/// <summary>
	/// The start position is static, so every travel quest shares it. -1 is its unset value.
	/// </summary>
	public static int startRow = -1;
	public static int startCol = -1;

	// Use this for initialization
	void Awake () 
	{
		message = Singleton<GameManager>.Instance.StrFactory.GetString("MSG_TRAVEL_QUEST", rowNum.ToString(), colNum.ToString());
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
		if(type == QuestType.TRAVEL_QUEST && ht != null)
        {
            if(!rowReached)
            {
                // Keeps only the maximum row seen. The "row" and "col" entries are required and
                // must be boxed ints.
                rowTraveled = ((int)ht["row"] > rowTraveled)? (int)ht["row"] : rowTraveled;
                // Jumping past the target in a single update also sets rowReached.
                rowReached = (rowTraveled - startRow >= rowNum);
            }
            
            if(!colReached)
            {
                colTraveled = ((int)ht["col"] > colTraveled)? (int)ht["col"] : colTraveled;
                colReached = (colTraveled - startCol >= colNum);
            }
            
            if(rowReached && colReached)
                ResolveQuest(true); // Complete quest
        }
    }
    
    public override void ResolveQuest(bool verbose = false)
    {
        resolved = true;
        if(verbose) Singleton<GameManager>.Instance.PushNotifMessage(message + " Complete!");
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
        return GetProgress().ToString() + "%";
    }
    
    public override string GetProgressString()
    {
        // The eight fields are joined with commas.
        return startRow.ToString() + "," + startCol.ToString() + "," + rowNum.ToString() + "," + colNum.ToString() + "," +
                rowTraveled.ToString() + "," + colTraveled.ToString() + "," + rowReached.ToString() + "," + colReached.ToString();
    }
    
    public override void LoadProgressString(string progress)
    {
        // The start is the shared static one, so only the distance travelled is taken back.
        string[] fields = progress.Split(',');
        rowTraveled = int.Parse(fields[4]);
        colTraveled = int.Parse(fields[5]);
        rowReached = bool.Parse(fields[6]);
        colReached = bool.Parse(fields[7]);
    }
    
    public override float GetProgress()
    {
        // Uses the distance travelled from the start, so the figure can pass 100 when the digger
        // goes further. The result is truncated to two decimals, for example 12.3456 becomes
        // 12.34.
        float percent = ((float)((rowTraveled - startRow) * (colTraveled - startCol))/(float)(rowNum * colNum)) * 100f;
        float progress = (int)(percent * 100f)/100f;
        return progress;
    }
}
