// Helpers the scene builders share: nodes, prefabs and a few NGUI widgets and panels (blank art).
// Inside a class that has a Build method (the scenes), write global::Build.Node(...).
using System.Collections.Generic;
using UnityEngine;

public static class Build
{
    // A GameObject under parent (or at the root when parent is null), local position zero.
    public static GameObject Node(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        go.transform.localPosition = Vector3.zero;
        return go;
    }

    public static T Add<T>(string name, GameObject parent) where T : Component
    {
        return Node(name, parent).AddComponent<T>();
    }

    // An asset GameObject (no lifecycle) that Resources.Load finds at path.
    public static GameObject Prefab(string path)
    {
        GameObject go = EngineHost.NewPrefab(path.Substring(path.LastIndexOf('/') + 1));
        EngineHost.RegisterAsset(path, go);
        return go;
    }

    public static UILabel Label(string name, GameObject parent, string text = "")
    {
        UILabel label = Add<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    public static UISprite Sprite(string name, GameObject parent, string spriteName = null)
    {
        UISprite sprite = Add<UISprite>(name, parent);
        sprite.spriteName = spriteName;
        return sprite;
    }

    public static UITexture Texture(string name, GameObject parent)
    {
        return Add<UITexture>(name, parent);
    }

    // A button node: a sprite, a collider for the touch and a UIButton (OnClick wires its On Click list).
    public static GameObject Button(string name, GameObject parent)
    {
        GameObject go = Sprite(name, parent).gameObject;
        go.AddComponent<BoxCollider>();
        go.AddComponent<UIButton>();
        return go;
    }

    // Adds target's method to the button's On Click list.
    public static GameObject OnClick(GameObject button, MonoBehaviour target, string method)
    {
        button.GetComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
        return button;
    }

    // A slider node whose On Value Change calls target's method with the slider's value.
    public static UISlider Slider(string name, GameObject parent, MonoBehaviour target, string method)
    {
        GameObject go = Sprite(name, parent).gameObject;
        go.AddComponent<BoxCollider>();
        UISlider slider = go.AddComponent<UISlider>();
        EventDelegate changed = new EventDelegate(target, method);
        changed.parameters = new[] { new EventDelegate.Parameter(slider, "value") };
        slider.onChange.Add(changed);
        return slider;
    }

    // The loading overlay every scene holds (Loading.Get is the latest one awake); the "Loading" scene's copy loads.
    public static Loading LoadingPanel(GameObject parent, bool isLoadingScene)
    {
        Loading loading = Add<Loading>("Loading", parent);
        loading.IsLoadingScene = isLoadingScene;
        loading.Texture = Texture("Texture", loading.gameObject);
        loading.Texture.gameObject.AddComponent<LoadingScreenTexture>();
        loading.HintLabel = Label("HintLabel", loading.gameObject);
        loading.Continue = Node("Continue", loading.gameObject);
        loading.Continue.SetActive(false);
        loading.Progress = Node("Progress", loading.gameObject);
        loading.Slider = Add<UISlider>("Slider", loading.Progress);
        return loading;
    }

    // The daily reward's bonuses and their time left, for a level's HUD (DailyRewardsDisplay reads Game.Get).
    public static DailyRewardsDisplay DailyRewardsDisplayPanel(GameObject parent)
    {
        DailyRewardsDisplay display = Add<DailyRewardsDisplay>("DailyRewardsDisplay", parent);
        display.HPBonusLabel = Label("HPBonus", display.gameObject);
        display.XPBonusLabel = Label("XPBonus", display.gameObject);
        display.BonusTimerLabel = Label("BonusTimer", display.gameObject);
        return display;
    }

    // The speech box (one sticker texture per MessageBox.Icon after None); it hides itself on Awake.
    public static MessageBox MessageBoxPanel(GameObject parent)
    {
        MessageBox box = Add<MessageBox>("MessageBox", parent);
        box.gameObject.AddComponent<BoxCollider>();
        box.gameObject.AddComponent<UIButton>();
        OnClick(box.gameObject, box, nameof(box.OnClickCloseButton));
        box.Textures = new List<Texture2D>();
        for (int i = 1; i < System.Enum.GetValues(typeof(MessageBox.Icon)).Length; i++)
        {
            box.Textures.Add(new Texture2D(2, 2));
        }
        box.Message = Label("Message", box.gameObject);
        box.Sticker = Texture("Sticker", box.gameObject);
        box.Sticker.transform.localPosition = new Vector3(-200f, 0f, 0f);
        box.Arrow = Sprite("Arrow", box.gameObject);
        box.Arrow.transform.localPosition = new Vector3(-150f, 0f, 0f);
        box.CloseButton = Button("CloseButton", box.gameObject);
        box.CloseButton.AddComponent<CloseButton>();
        return box;
    }

    // The yes/no question box: click YesNoDialog/Panel/Yes (or No).
    public static YesNoDialog YesNoPanel(GameObject parent)
    {
        YesNoDialog dialog = Add<YesNoDialog>("YesNoDialog", parent);
        dialog.Panel = Node("Panel", dialog.gameObject);
        dialog.Message = Label("Message", dialog.Panel);
        dialog.YesLabel = Label("Label", OnClick(Button("Yes", dialog.Panel), dialog, nameof(dialog.OnYes)));
        dialog.NoLabel = Label("Label", OnClick(Button("No", dialog.Panel), dialog, nameof(dialog.OnNo)));
        return dialog;
    }
}
