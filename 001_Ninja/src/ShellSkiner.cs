/*
 * Keeps an object pool for the shell prefab of the current skin, or of a name set by ChangeShell,
 * and swaps pools when the prefab changes.
 */
using UnityEngine;

public class ShellSkiner : Skiner
{
    protected Shell shellPrefab;
    protected string path = string.Empty;

    public Shell ShellPrefab
    {
        get { return shellPrefab; }
    }

    protected override string Path
    {
        get
        {
            // A name from ChangeShell wins over the skin. Calling ChangeShell with an empty string
            // returns to the skin's shell.
            if (!string.IsNullOrEmpty(path))
                return path;

            string skinPath = SkinModel.Path + "." + PathElement;

            SkinModel skin = CurrentGameState.Instance.GetModel<SkinModel>(skinPath);

            return skin.ShellPrefab;
        }
    }

    protected override void OnPathChanged()
    {
        // The previous prefab's pool is cleared before the new pool of 20 is made.
        if(ShellPrefab != null)
            ElementsFactory.Instance.poolManager.ClearPool<Shell>(ShellPrefab);

        // The loaded prefab must have a Shell component on its root.
        shellPrefab = GetPrefab().GetComponent<Shell>();

        ElementsFactory.Instance.poolManager.CreatePool<Shell>(ShellPrefab, 20);
    }

    public void ChangeShell(string shellName)
    {
        if (path == shellName)
            return;

        path = shellName;

        OnPathChanged();
    }

    public Shell GetShell()
    {
        return ElementsFactory.Instance.poolManager.PopOrCreate<Shell>(ShellPrefab);
    }
}
