// The host's part: builds in code the scene Unity would load (the TransportLayer and GDPRService
// objects with their configs and dialogs), runs frames, prints the visible dialogs and takes
// standard input as a player's taps: a button's label presses it, other text goes into the
// visible field, "pause" / "resume" send OnApplicationPause and "settings" is the game's settings
// button, which opens the GDPR settings.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using DalraVo.GDPRService;
using DalraVo.Security;
using DalraVo.TransportLayer;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Builds both objects, which stay inactive until all their fields and configs are set, then
    /// activates the GDPRService object before the TransportLayer one and runs frames until
    /// standard input has ended and no line has been taken for three seconds.
    /// </summary>
    public static void Main()
    {
        GDPRService gdpr = Scene.BuildGDPRService();
        TransportLayer layer = Scene.BuildTransportLayer(gdpr.gameObject);
        gdpr.gameObject.SetActive(true);
        layer.gameObject.SetActive(true);

        // A background thread reads standard input so that a blocking ReadLine never stalls the
        // frames; lines are trimmed, so a label typed with spaces around it still matches.
        ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        bool inputEnded = false;
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lines.Enqueue(line.Trim());
            }
            // ReadLine gives null once input closes, which lets the loop below start its three
            // second countdown.
            inputEnded = true;
        }) { IsBackground = true }.Start();

        Stopwatch clock = Stopwatch.StartNew();
        // A quitAt of double.MaxValue means no deadline is set.
        double last = 0, quitAt = double.MaxValue;
        string shown = null;
        while (clock.Elapsed.TotalSeconds < quitAt)
        {
            double now = clock.Elapsed.TotalSeconds;
            // Each frame gets the seconds passed since the previous one; the first frame gets the
            // time since the stopwatch started.
            StandInHost.Frame((float)(now - last));
            last = now;

            string screen = Scene.Describe();
            // The screen is printed only when its text changes, not on every frame.
            if (screen != shown)
            {
                Console.WriteLine(screen);
                shown = screen;
            }

            string next;
            // A line is only peeked until something on screen takes it, so text meant for a dialog
            // that is not shown yet waits its turn and holds back the lines behind it.
            if (lines.TryPeek(out next) && Scene.Tap(next))
            {
                lines.TryDequeue(out next);
                // Clearing the deadline lets the check below set a new one, so after input has
                // ended the three seconds restart with every accepted line: with input ending at
                // 1.0 s, a tap at 2.0 s moves the end from 4.0 s to 5.0 s.
                quitAt = double.MaxValue;
            }
            if (inputEnded && quitAt == double.MaxValue)
            {
                quitAt = now + 3;
            }
            // About 16 ms per loop, close to 60 frames a second.
            Thread.Sleep(16);
        }
        // Whatever is still queued here was never taken by any dialog.
        foreach (string line in lines)
        {
            Console.WriteLine("Not shown, not pressed: " + line);
        }
    }
}

/// <summary>
/// What the Unity scene holds, built inactive so that a caller may change it before activating it.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Every dialog made by Dialog, in build order, for Refresh to scan.
    /// </summary>
    private static List<SimpleDialog> dialogs = new List<SimpleDialog>();
    /// <summary>
    /// The active dialogs in the order they became active, so the last one is the dialog on top.
    /// </summary>
    private static List<SimpleDialog> visible = new List<SimpleDialog>();

    public static TransportLayer BuildTransportLayer(GameObject gdpr)
    {
        // The runner object is left active and handed over as a prefab; only the TransportLayer
        // object is held inactive.
        GameObject runner = new GameObject("CoroutineRunner");
        runner.AddComponent<CoroutineRunner>();

        GameObject gameObject = new GameObject("TransportLayer");
        gameObject.SetActive(false);
        TransportLayer layer = gameObject.AddComponent<TransportLayer>();
        layer.coroutineRunnerPrefab = runner;
        layer.GDPRObject = gdpr;

        MoPubAdManagerConfig moPub = ScriptableObject.CreateInstance<MoPubAdManagerConfig>();
        moPub.InterstitialAdUnits.Add(new MoPubAdUnit { id = "interstitial-unit" });
        moPub.RewardedAdUnits.Add(new MoPubAdUnit { id = "rewarded-unit" });
        moPub.BannerAdUnits.Add(new MoPubAdUnit { id = "banner-unit" });
        layer.AndroidMoPubAdManagerConfig = moPub;

        UnityAdsManagerConfig unityAds = ScriptableObject.CreateInstance<UnityAdsManagerConfig>();
        unityAds.gameId = "1000001";
        unityAds.interstitialPlacement = "video";
        unityAds.rewardedPlacement = "rewardedVideo";
        layer.AndroidUnityAdsManagerConfig = unityAds;

        layer.AdManagerParametersConfig = ScriptableObject.CreateInstance<AdManagerParametersConfig>();
        // One interval of 30 seconds; since the last value repeats, each interstitial and rewarded
        // request try waits 30 seconds.
        layer.AdManagerParametersConfig.interstitialRequestWaitIntervals = new[] { 30 };
        layer.AdManagerParametersConfig.rewardedRequestWaitIntervals = new[] { 30 };

        layer.CrossPromotionConfig = ScriptableObject.CreateInstance<CrossPromotionConfig>();
        layer.CrossPromotionConfig.appId = "example-game";
        layer.NotificationManagerConfig = ScriptableObject.CreateInstance<NotificationManagerConfig>();
        layer.NotificationManagerConfig.appId = "example-onesignal-app";
        layer.NotificationManagerConfig.projectNumber = "100000000001";
        layer.AppTrackingManagerConfig = ScriptableObject.CreateInstance<AppTrackingManagerConfig>();
        layer.AppTrackingManagerConfig.sdkKey = "example-appsflyer-key";
        layer.RatingSystemConfig = ScriptableObject.CreateInstance<RatingSystemConfig>();
        layer.IAPServerValidatorSettings = ScriptableObject.CreateInstance<IAPServerValidatorSettings>();

        layer.RemoteSettingsConfig = ScriptableObject.CreateInstance<RemoteSettingsConfig>();
        layer.RemoteSettingsConfig.remoteSettingsKey = "transport_layer_settings";
        // The default remote settings are the JSON of a RemoteSettingsData encrypted with
        // EncryptStringAES, so a reader must decrypt them with the same secret string; the IV is
        // random, so this text differs on each run.
        layer.RemoteSettingsConfig.defaultSettings = DalraVoSecurity.EncryptStringAES(
            JsonUtility.ToJson(new RemoteSettingsData { adManager = new AdManagerRemoteData(new[] { 0, 5, 30 }, new[] { 0, 5, 30 }) }),
            "YOUR_REMOTE_SETTINGS_SECURITY_KEY");

        layer.IAPStoreCatalog = ScriptableObject.CreateInstance<IAPStoreCatalog>();
        layer.IAPStoreCatalog.productList = new List<ProductInfo>
        {
            new ProductInfo { id = "remove_ads", type = ProductType.NonConsumable },
            new ProductInfo { id = "coins_100", type = ProductType.Consumable }
        };
        return layer;
    }

    /// <summary>
    /// Builds the GDPRService on an inactive object and fills its fields by name through
    /// StandInHost.SetField, the five dialogs included, each made by Dialog.
    /// </summary>
    public static GDPRService BuildGDPRService()
    {
        GameObject gameObject = new GameObject("GDPRService");
        gameObject.SetActive(false);
        GDPRService service = gameObject.AddComponent<GDPRService>();

        GDPRConfig config = ScriptableObject.CreateInstance<GDPRConfig>();
        config.apiKey = "example-api-key";
        // Timeouts in seconds: 10 for the first check and for a check the player waits for, 30 for
        // a background check.
        config.compliancyTimeout = 10;
        config.minimumTimeout = 10;
        config.updateTimeout = 30;
        StandInHost.SetField(service, "gdprConfig", config);
        StandInHost.SetField(service, "privacyPolicyHash", string.Empty);
        StandInHost.SetField(service, "termsOfUse", new TextAsset("Terms Of Use bundled with the game."));
        StandInHost.SetField(service, "privacyPolicy", new TextAsset("Privacy Policy bundled with the game."));
        StandInHost.SetField(service, "consentInformation", new TextAsset("We use your data for analytics and install tracking. Turn this off to withdraw your consent."));
        StandInHost.SetField(service, "dialog", Dialog<SimpleDialog>("Dialog"));
        StandInHost.SetField(service, "smallDialog", Dialog<SimpleDialog>("SmallDialog"));
        StandInHost.SetField(service, "dataRequestDialog", Dialog<FormDialog>("DataRequestDialog"));
        StandInHost.SetField(service, "toggleDialog", Dialog<ToggleDialog>("ToggleDialog"));
        StandInHost.SetField(service, "settingsDialog", Dialog<MultiTabDialog>("SettingsDialog"));
        return service;
    }

    /// <summary>
    /// The object is inactive while the component is added, so the Text and Button fields below are
    /// set before the dialog is first activated and its Awake wires the buttons.
    /// </summary>
    private static T Dialog<T>(string name) where T : SimpleDialog, new()
    {
        GameObject gameObject = new GameObject(name);
        gameObject.SetActive(false);
        T dialog = gameObject.AddComponent<T>();
        dialog.titleText = new GameObject("Title").AddComponent<Text>();
        dialog.contentText = new GameObject("Content").AddComponent<Text>();
        // Each button's label Text sits on the button's own object, which is where Buttons,
        // Describe and Tap look it up.
        dialog.positiveButton = Button(out dialog.positiveButtonText);
        dialog.negativeButton = Button(out dialog.negativeButtonText);
        // The background button's label is dropped and Buttons never lists it, so input cannot
        // press it, and a cancelable dialog cannot be dismissed from the console.
        dialog.backgroundButton = Button(out _);

        MultiTabDialog tabs = dialog as MultiTabDialog;
        if (tabs != null)
        {
            tabs.tabTitleTexts = new Text[2];
            // Two tab buttons, whose titles go into tabTitleTexts[0] and tabTitleTexts[1].
            tabs.tabButtons = new[] { Button(out tabs.tabTitleTexts[0]), Button(out tabs.tabTitleTexts[1]) };
            tabs.neutralButton = Button(out tabs.neutralButtonText);
            Text close;
            tabs.closeButton = Button(out close);
            // The close button is the only one whose label is fixed here, so typing X presses it.
            close.text = "X";
        }
        FormDialog form = dialog as FormDialog;
        if (form != null)
        {
            form.inputField = new GameObject("Email").AddComponent<InputField>();
        }
        ToggleDialog toggle = dialog as ToggleDialog;
        if (toggle != null)
        {
            toggle.toggle = new GameObject("Consent").AddComponent<Toggle>();
        }
        // Registered so that Refresh notices the dialog once it is activated.
        dialogs.Add(dialog);
        return dialog;
    }

    /// <summary>
    /// A button and its label share one GameObject, so hiding a button hides its label too, and
    /// Buttons drops it by checking that object.
    /// </summary>
    private static Button Button(out Text label)
    {
        GameObject gameObject = new GameObject("Button");
        label = gameObject.AddComponent<Text>();
        return gameObject.AddComponent<Button>();
    }

    /// <summary>
    /// Lists the positive and negative buttons, then a MultiTabDialog's tab, neutral and close
    /// buttons, keeping those whose own object is active; these objects have no parent, so whether
    /// the dialog itself is shown does not affect the check.
    /// </summary>
    private static IEnumerable<Button> Buttons(SimpleDialog dialog)
    {
        MultiTabDialog tabs = dialog as MultiTabDialog;
        IEnumerable<Button> extra = tabs == null ? new Button[0] : tabs.tabButtons.Concat(new[] { tabs.neutralButton, tabs.closeButton });
        return new[] { dialog.positiveButton, dialog.negativeButton }.Concat(extra).Where(b => b.gameObject.activeSelf);
    }

    /// <summary>
    /// Drops hidden dialogs and appends newly active ones at the end, in build order; a dialog
    /// hidden and shown again between two refreshes keeps its old place.
    /// </summary>
    private static void Refresh()
    {
        visible.RemoveAll(d => !d.gameObject.activeSelf);
        visible.AddRange(dialogs.Where(d => d.gameObject.activeSelf && !visible.Contains(d)));
    }

    /// <summary>The visible dialogs, the one shown last at the bottom.</summary>
    public static string Describe()
    {
        Refresh();
        List<string> screen = new List<string>();
        foreach (SimpleDialog dialog in visible)
        {
            screen.Add("== " + dialog.titleText.text + " ==");
            screen.Add(dialog.contentText.text);
            FormDialog form = dialog as FormDialog;
            if (form != null)
            {
                // Form dialogs also show the field's current text.
                screen.Add("Field: " + form.GetData());
            }
            ToggleDialog toggle = dialog as ToggleDialog;
            // The toggle line appears only while the toggle's object is active.
            if (toggle != null && toggle.toggle.gameObject.activeSelf)
            {
                screen.Add("Toggle (type \"toggle\"): " + (toggle.GetToggle() ? "on" : "off"));
            }
            screen.Add(string.Join(" ", Buttons(dialog).Select(b => "[" + b.gameObject.GetComponent<Text>().text + "]")));
        }
        return screen.Count == 0 ? "(no dialog)" : string.Join(Environment.NewLine, screen);
    }

    /// <summary>Acts on one line of input; false while nothing visible takes it.</summary>
    public static bool Tap(string line)
    {
        Refresh();
        // These words are checked before any dialog, so a button labeled pause, resume or settings
        // can never be pressed from input.
        if (line == "pause" || line == "resume")
        {
            StandInHost.Pause(line == "pause");
            return true;
        }
        if (line == "settings")
        {
            GDPRService.GetInstance().ShowSettings();
            return true;
        }
        // Visible dialogs are tried from the top one down, and the first that takes the line wins.
        foreach (SimpleDialog dialog in Enumerable.Reverse(visible))
        {
            // With duplicate labels, the first in Buttons order is pressed, positive before
            // negative.
            Button button = Buttons(dialog).FirstOrDefault(b => b.gameObject.GetComponent<Text>().text == line);
            ToggleDialog toggle = dialog as ToggleDialog;
            FormDialog form = dialog as FormDialog;
            if (button != null)
            {
                // Invoking onClick runs the listener that SimpleDialog's Awake added, which hides
                // the dialog as set and then runs its listeners.
                button.onClick.Invoke();
                return true;
            }
            if (toggle != null && line == "toggle" && toggle.toggle.gameObject.activeSelf)
            {
                toggle.toggle.isOn = !toggle.toggle.isOn;
                return true;
            }
            // A form takes any line that matched none of its buttons as field text, so while a
            // form is on top, no dialog under it receives input.
            if (form != null)
            {
                form.inputField.text = line;
                return true;
            }
        }
        // False leaves the line queued in Main, to be tried again on the next frame.
        return false;
    }
}
