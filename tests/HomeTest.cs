using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Helpers for the start-up and catalogue tests: Home with its catalogue, later starts, the cells on screen.
public abstract class HomeTest : GameTest
{
    protected void Home(bool server = true)
    {
        StartGame(server);
        RunUntil(() => ResourceUtil.instance.netInfoLoaded);
    }

    // A later start of the game on the same data folders; `before` runs between the reset and the start.
    protected void Restart(bool server = true, Action before = null)
    {
        Engine.Reset();
        Application.persistentDataPath = Path.Combine(root, "data");
        Application.temporaryCachePath = Path.Combine(root, "cache");
        before?.Invoke();
        Home(server);
    }

    protected static ListItemBase[] Cells(string list)
    {
        return Host.Find(list).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf)
            .Select(t => t.GetComponent<ListItemBase>()).ToArray();
    }

    protected static ItemInfo Info(ListItemBase cell)
    {
        return (ItemInfo)cell.GetType().GetField("_info", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cell);
    }

    protected static string Names(string list)
    {
        return string.Join(",", Cells(list).Select(c => Info(c).RawName));
    }

    protected static ItemInfo Item(string name)
    {
        return ResourceUtil.instance.itemList.Find(i => i.RawName == name);
    }

    protected static ListItemCell Cell(string name)
    {
        return (ListItemCell)Cells("AllList").First(c => Info(c).RawName == name);
    }

    // The labels a cell shows: S sale, N new, V video unlock.
    protected static string Labels(string name)
    {
        ListItemCell c = Cell(name);
        return (c.labelSale.activeSelf ? "S" : "") + (c.labelNew.activeSelf ? "N" : "") + (c.labelVideoUnLock.activeSelf ? "V" : "");
    }

    // Presses the catalogue cell of that picture, with no frame run after.
    protected static string Open(string name)
    {
        return Host.Press("AllList/" + Cell(name).transform.parent.Cast<Transform>().ToList().IndexOf(Cell(name).transform));
    }

    protected static bool Shown(string name)
    {
        return Host.Find(name) != null;
    }

    protected static bool CanvasOn(string name)
    {
        return GameObject.Find(name).GetComponent<Canvas>().enabled;
    }

    protected static bool InMain()
    {
        return GameObject.Find("GameController") != null;
    }

    protected static byte[] Bytes(string path)
    {
        return File.ReadAllBytes(path);
    }
}
