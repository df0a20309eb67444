/*
 * Once players are unlocked, waits for the first skill-tooltip hide, then one second later asks
 * the player to tap the ground. A circle is placed near the nearest conquest point. A terrain
 * click inside 70% of its radius hides the popup and starts a once-per-second check. When the hero
 * comes within that same distance of the circle, the tutorial finishes and bots are enabled.
 */
using Assets.terrain;
using Assets._Controllable.BasicEntity;
using Assets._Manager;
using Assets._Tutorial;
using _GUI._Daikon.Popup;
using _GUI._Daikon.HUD;
using Assets.game;
using UnityEngine;

public class TutorialOnTooltipSkillHide : Tutorial
{
    /// <summary>
    /// Centre of the ground circle, offset from the chosen conquest point.
    /// </summary>
    private Vector3 targetPos;

    /// <summary>
    /// The squared range lets distance checks compare against sqrMagnitude without a square root.
    /// </summary>
    private float sqrRange;
    private float range;

    private Transform circle;

    public TutorialOnTooltipSkillHide()
    {
       
    }

    public override bool Init()
    {
        messageType = TutorialMessageType.Auto;

        if (TutorialManager.instance.isTutorialModeOn && PlayerManager.instance.LocalHero != null)
        {
            GameManager.instance.onPlayersUnlockedEvent += OnPlayersUnlockedEvent;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Unhooks itself so the tooltip handler is attached only once.
    /// </summary>
    private void OnPlayersUnlockedEvent()
    {
        GameManager.instance.onPlayersUnlockedEvent -= OnPlayersUnlockedEvent;
        HUDSkillTooltip.instance.onHide += OnTooltipHide;
    }

    private void OnTooltipHide(HUDSkillTooltip obj)
    {
        HUDSkillTooltip.instance.onHide -= OnTooltipHide;

        GameManager.instance.StartFunctionAfterTime(ShowInfo, 1f);
    }

    private void ShowInfo()
    {
        string message = InputManager.InputType != InputType.Pad ? LanguageManager.GetLocalizedString(LocalizationKey.POPUP_TAP_SCREEN) 
            : LanguageManager.GetLocalizedString(LocalizationKey.POPUP_TAP_SCREEN_PAD);

        ShowMessageProportional(message, new Vector2(0.5f, 0.7f), _GUI._Daikon.Popup.DialogSize.Small);

        TerrainMap.onTerrainClick += OnTerrainClick;

        ConquestPoint selectedPoint = null;

        // Starting at 10000 means only points whose squared distance is below it, so closer than
        // 100 units, can be picked. At least one conquest point must be that close, or
        // selectedPoint stays null and the next use throws.
        float dist = 10000;

        foreach (var cp in ConquestPoint.instances)
        {
            float tmp = (cp.Position - PlayerManager.instance.LocalHero.Position).sqrMagnitude;

            if (tmp < dist)
            {
                dist = tmp;
                selectedPoint = cp;
            }
        }

        // For example, a visibility range of 5 gives range 10 and sqrRange 100.
        range = selectedPoint.VisibilityRange * 2;

        // Shifts the target back along the z axis by the range, away from the point itself.
        targetPos = selectedPoint.Position - new Vector3(0, 0, range);

        sqrRange = range * range;

        circle = EffectManager.CreateFxEffect<Transform>(TutorialManager.instance.tutorialGroundCircle, EffectManager.instance.trans,
            targetPos, Quaternion.identity);
        circle.localScale = new Vector3(range, range, range);
    }

    private void OnTerrainClick(Vector3 pos)
    {
        // Accepts clicks within 0.7 of the radius. With sqrRange 100, the limit is 100 × 0.49 =
        // 49, so clicks within 7 units of targetPos count.
        if ((targetPos - pos).sqrMagnitude < (sqrRange * 0.7f * 0.7f))
        {
            TerrainMap.onTerrainClick -= OnTerrainClick;
            // From here on, arrival is polled once per second instead of on each click.
            GameManager.instance.onPerSecondUpdate += CheckForHeroInConquestPointRange;
            HidePopup();
        }
    }

    private void CheckForHeroInConquestPointRange()
    {
        if (circle == null)
        {
            Debug.LogError("[TutorialOnTooltipSkillHide] CircleFx is null");
            return;
        }

        // Measures from the circle effect's own position, using the same 70% threshold as the
        // click test.
        if ((circle.position - PlayerManager.instance.LocalHero.Position).sqrMagnitude <= (sqrRange * 0.7f * 0.7f))
        {
            OnTutorialFinish();
        }
    }

    protected override void OnTutorialFinish()
    {
        // Both handlers are removed whether or not they are attached, so finishing from any stage
        // leaves nothing hooked.
        TerrainMap.onTerrainClick -= OnTerrainClick;
        HidePopup();

        if (circle)
        {
            Destroy(circle.gameObject);
        }

        GameManager.instance.onPerSecondUpdate -= CheckForHeroInConquestPointRange;
      
        BotManager.Commands.EnableBots();

        base.OnTutorialFinish();
    }
}
