using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game keeps its state in statics, as it does in one Unity process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh start of the game would: a reset engine, empty PlayerPrefs and the
/// game's static state as it is before any scene has run. Exceptions the game throws inside the
/// host loop (which the engine logs and goes on from) fail the test.
/// </summary>
public abstract class GameTest : IDisposable
{
    const BindingFlags StaticFields = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static Dictionary<FieldInfo, object> initialStatics;

    protected GameTest()
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        ResetStatics();
    }

    /// <summary>A new start of the game: the engine and statics as in a fresh process, the saved PlayerPrefs kept.</summary>
    protected void Restart()
    {
        Host.Restart();
        ResetStatics();
    }

    static void ResetStatics()
    {
        Host.EchoLog = false;
        if (initialStatics == null)
        {
            initialStatics = new Dictionary<FieldInfo, object>();
            foreach (Type type in typeof(LoadingManager).Assembly.GetTypes())
            {
                if (type.ContainsGenericParameters || type.Name.StartsWith("<")) continue;
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo field in type.GetFields(StaticFields))
                    if (!field.IsLiteral) initialStatics[field] = Clone(field.GetValue(null));
            }
        }
        foreach (KeyValuePair<FieldInfo, object> entry in initialStatics)
            entry.Key.SetValue(null, Clone(entry.Value));
    }

    /// <summary>An object named name under parent (or at the root).</summary>
    internal static GameObject Obj(string name, Transform parent = null)
    {
        GameObject g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        return g;
    }

    /// <summary>An object named name with component T, under parent (or at the root).</summary>
    internal static T Ui<T>(string name, Transform parent = null) where T : Component => Obj(name, parent).AddComponent<T>();

    /// <summary>A settings switch: a Button with the imgMask and imgClose that SetBtnMask moves and shows.</summary>
    internal static Button Switch(string name, Transform parent = null)
    {
        Button button = Ui<Button>(name, parent);
        Ui<Image>("imgMask", button.transform);
        Ui<Image>("imgClose", button.transform);
        return button;
    }

    internal static bool CloseShown(Button button) => button.transform.Find("imgClose").gameObject.activeSelf;

    /// <summary>The top bar with its gold and ticket buttons, name and head picture, the coin panel
    /// "palCoins" waiting above the screen and its mask.</summary>
    internal static TopUiManager BuildTopBar()
    {
        GameObject bar = new GameObject("palTopUi");
        bar.AddComponent<Image>();
        TopUiManager top = bar.AddComponent<TopUiManager>();
        top.btnGold = Obj("btnGold", bar.transform).AddComponent<Button>();
        top.txtGold = Obj("txtGold", top.btnGold.transform).AddComponent<Text>();
        top.btnTicket = Obj("btnTicket", bar.transform).AddComponent<Button>();
        Obj("txtTicket", top.btnTicket.transform).AddComponent<Text>();
        top.txtName = Obj("txtName", bar.transform).AddComponent<Text>();
        top.imgHead = Obj("imgHead", bar.transform).AddComponent<Image>();
        top.palCoinShop = new GameObject("palCoins");
        top.palCoinShop.AddComponent<Image>().transform.localPosition = new Vector3(0, 800, 0);
        top.palMask = new GameObject("palMask");
        top.palMask.SetActive(false);
        return top;
    }

    /// <summary>The first start as Unity does it: scene "Loading" runs until it opens "MainMenu", built
    /// by buildMenu (an empty scene without one).</summary>
    protected static void StartGame(Action buildMenu = null)
    {
        Host.RegisterScene("Loading", () => LoadingTests.BuildLoadingScene());
        if (buildMenu != null) Host.RegisterScene("MainMenu", buildMenu);
        Host.LoadScene("Loading");
        Assert.True(Host.RunUntil(() => Host.CurrentScene == "MainMenu", 200, 0.1f));
    }

    public virtual void Dispose()
    {
        Assert.Empty(Host.Exceptions);
    }

    static object Clone(object value)
    {
        if (value == null || value is string || value is Delegate || value is UnityEngine.Object || value is Type) return value;
        Type type = value.GetType();
        if (type.IsPrimitive || type.IsEnum) return value;
        if (value is Array array)
        {
            Array copy = (Array)array.Clone();
            if (array.Rank == 1)
                for (int i = 0; i < array.Length; i++) copy.SetValue(Clone(array.GetValue(i)), i);
            return copy;
        }
        object result = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
        for (Type t = type; t != null; t = t.BaseType)
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                field.SetValue(result, Clone(field.GetValue(value)));
        return result;
    }
}
