/*
 * Holds one story entry's name, description, lock type and value, icon, reward and locked flag.
 */
using UnityEngine;

public class StoryData
{
    public string id;
    public string name;
    public string description;
    public string lock_type;
    public int lock_value;
    public string icon;
    public string reward;
    public bool isLock;
}
