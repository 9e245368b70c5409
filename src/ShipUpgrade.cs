/*
 * Base for ship upgrades. It holds the current level, bounded by the linked upgrade data's level
 * list, and calls the subclass's ApplyLevel once in Start before registering with the upgrade
 * manager. ApplyLevel runs again after each accepted SetLevel.
 */
using UnityEngine;

public abstract class ShipUpgrade : MonoBehaviour
{
    [SerializeField]
    private Upgrade _upgrade;
    public string Identifier
    {
        get
        {
            return _upgrade._identifier;
        }
    }
    
    public int MaxLevel
    {
        get
        {
            // Level 0 is the first entry, so a list of four levels gives MaxLevel 3.
            return _upgrade._upgradeLevels.Count-1;
        }
    }

    private int _level;
    public int Level
    {
        get
        {
            return _level;
        }
    }

    protected virtual void Awake()
    {}

    protected virtual void Start()
    {
        ApplyLevel();
        ShipUpgradeManager.Instance.RegisterUpgrade(this);
    }
    
    public bool SetLevel(int newLevel)
    {
        // Levels out of range are refused with false, and the current level is left unchanged.
        if(newLevel > MaxLevel || newLevel < 0)
        {
            return false;
        }
        _level = newLevel;
        ApplyLevel();
        return true;
    }
    
    protected virtual void ApplyLevel()
    {
    }
}
