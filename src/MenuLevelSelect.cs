/*
 * Builds and runs a paged level-select screen. init creates one page per run of
 * SaveGame.NUM_LEVELS_PER_GROUP levels, each a 3-column button grid with a page indicator and
 * bonus-level flags, and has to run before show or FixedUpdate use groups. FixedUpdate steps an
 * InternState machine that slides pages in and out, eases the scroll to the current page, flips
 * buttons for the statistic view and moves the menu camera. Touch callbacks set the drag offset
 * and the current page. A tap is deferred to frame end so it can pair with the click from
 * OnLevelButtonClicked before sliding away to play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuLevelSelect : MonoBehaviour, ITouchable
{
        public GameObject prefabLevelButton;
        public GameObject prefabLevelGroup;
        public GameObject prefabLevelIndicator;

        public MenuBonusLevelButton bonusLevelButton;

        /// <summary>
        /// Current InternState; it changes only through setState, which also stamps stateTime.
        /// </summary>
        InternState state;
        /// <summary>
        /// Own clock, advanced by TimeEx.FixedGameDeltaTime at the end of each FixedUpdate; all
        /// animation progress and tap timing is measured against it.
        /// </summary>
        float time;
        /// <summary>
        /// Value of time when the current state began; animations compute progress as (time -
        /// stateTime) / duration.
        /// </summary>
        float stateTime;

        WorldOverview worldInfo; // game stuff
        MenuControl _menu; // menu stuff

        MenuButtonContainer[] levelButtons;

        /// <summary>
        /// Drag state: pointerDownPosition is the swipe start in virtual pixels, pointerDownOffset
        /// the clamped drag delta added on top of scrollX, and pointerDownTime lets a short swipe
        /// end count as a tap.
        /// </summary>
        bool pointerDown;
        Vector2 pointerDownPosition;
        Vector2 pointerDownOffset;
        float pointerDownTime;

        /// <summary>
        /// When true, canSwipe refuses all swipe callbacks even in the Show state.
        /// </summary>
        public bool DisableSwipe
        {
                get; set;
        }

        /// <summary>
        /// One entry per page, in level order; page i sits at referenceWidth * i plus the current
        /// scroll.
        /// </summary>
        MenuLevelGroup[] groups;

        RectTransform referenceTransform; // this is the main menu reference tranform
        /// <summary>
        /// Page that the scroll settles on; the target scroll is -referenceGroupIndex *
        /// referenceWidth.
        /// </summary>
        int referenceGroupIndex;
        /// <summary>
        /// Horizontal offset of page 0; FixedUpdate eases it toward the target of the current page.
        /// </summary>
        float scrollX;

        /// <summary>
        /// True while buttons are turned to their statistic side (rotation -180).
        /// </summary>
        bool showStatistic;

        /// <summary>
        /// Time and button of the last level-button click; deferredTap only acts if the click is
        /// under 0.05 s old.
        /// </summary>
        float clickButtonTime;
        MenuLevelButton clickButton;

        GameCore core;

        int numStatisticToggle;

        /// <summary>
        /// Chosen level name and index, exposed through PlayLevel and PlayLevelIndex; empty and -1
        /// until a tap picks a playable level.
        /// </summary>
        string playLevel = string.Empty;
        int playLevelIndex = -1;

        /// <summary>
        /// Time the level-select label was last shown; in Show it is hidden again after
        /// showLabelDuration seconds.
        /// </summary>
        float showLabelSince = 0f;
        public float showLabelDuration = 3;

        public void Start()
        {
                TouchDetection.getTouchDetection().addListener(this);                        
                // The Main ancestor's rect defines the virtual pixel space used to convert mouse
                // positions.
                referenceTransform = UtilEngine.findParent(gameObject, "Main").transform as RectTransform;
                core = GetCore();
        }

        /// <summary>
        /// Looks up the object named GameCore on each call and caches its GameCore component in
        /// core; core becomes null when no such object exists.
        /// </summary>
        GameCore GetCore ()
        {
                var coreObject = GameObject.Find("GameCore");
                this.core = coreObject == null ? null : coreObject.GetComponent<GameCore> ();
                return this.core;
        }
        
        /// <summary>
        /// Stores the world and menu, takes overrideIndex as the starting page, builds all pages
        /// and sets the bonus button for that page; the pages must exist before
        /// UpdateBonusLevelButton reads groups[referenceGroupIndex].
        /// </summary>
        public void init(WorldOverview overview, MenuControl menu, int overrideIndex)
        {
                this.worldInfo = overview;
                this._menu = menu;
                this.referenceGroupIndex = overrideIndex;

                // Gap in units added to each button's size when laying out the grid.
                float space = 20;
                int numPerGroup = SaveGame.NUM_LEVELS_PER_GROUP;

                // level groups
                groups = createLevelGroups(numPerGroup, SaveGame.NUM_LEVELS_PER_WORLD, rectTransform, space);

                // move indicator panel on top of menu
                menu.panelStatisticLegend.transform.SetAsLastSibling();

                // bonus level stuff
                bonusLevelButton.Setup(this);

                // hide
                menu.panelStatisticLegend.SetActive(false);
                menu.elementStatisticLegend.setVisibleNow(false);
                
                UpdateBonusLevelButton();               
        }
        
        /// <summary>
        /// Places the scroll on the current page, hides any leftover statistic legend and starts
        /// either the animated slide-in or, with skipSlideIn, an immediate placement. Example:
        /// referenceGroupIndex 2 and width 1080 give x = -2160, so page 2 lands at 1080 * 2 - 2160
        /// = 0.
        /// </summary>
        public void show(bool skipSlideIn = false)
        {
                float x = - referenceGroupIndex * referenceWidth;
                scrollX = x;

                // hide statistic, if still active
                menu.panelStatisticLegend.SetActive(false);                
                menu.elementStatisticLegend.setVisibleNow(false);

                numStatisticToggle = 0;
                
                // Skipping the slide puts every page at its final x and at y 0 at once, and
                // SlideInDirectly then only waits 0.6 s before Show; otherwise the SlideIn
                // animation moves the pages.
                if (skipSlideIn)
                {
                        scrollX = x;
                        for (int i = 0; i < groups.Length; ++i)
                        {
                                groups[i].setX(referenceWidth * i + scrollX);
                                groups[i].setY(0);
                        }
                        setState(InternState.SlideInDirectly);
                }
                else
                {
                        setState(InternState.SlideIn);
                }
        }

        RectTransform rectTransform
        {
                get
                {
                        return transform as RectTransform;
                }
        }

        float referenceWidth
        {
                get
                {
                        return rectTransform.rect.width;
                }
        }

        float referenceHeight
        {
                get
                {
                        // Fixed slide distance: SlideIn moves pages from y 600 down to 0 and
                        // SlideBack moves them from 0 up to 600.
                        return 600;
                }
        }

        /// <summary>
        /// Creates the pages and their buttons, counting levels through countLevel so button
        /// indices run on across pages. Example: 18 levels with 6 per page give CeilToInt(3.0) = 3
        /// pages of 6; 20 levels would give 4 pages, the last with Min(6, 20 - 18) = 2 buttons.
        /// </summary>
        MenuLevelGroup[] createLevelGroups(int numPerGroup, int numLevels, RectTransform parent, float space)
        {
                int countLevel = 0;

                int groupCount = Mathf.CeilToInt(numLevels / (float)numPerGroup);
                MenuLevelGroup[] groups = new MenuLevelGroup[groupCount];

                // for each group
                core = GetCore();

                for (int j = 0; j < groupCount; ++j)
                {
                        // create level group
                        GameObject groupGO = Object.Instantiate(prefabLevelGroup);
                        groupGO.transform.SetParent(parent, true);

                        GameObject indicatorGO = Object.Instantiate(prefabLevelIndicator);
                        indicatorGO.transform.SetParent(menu.panelPageIndicator.transform);
                        indicatorGO.transform.SetScaleXY(1);

                        MenuLevelGroup group = new MenuLevelGroup(groupGO, indicatorGO);
                        group.transform.SetScaleXY(1);

                        group.transform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, rectTransform.rect.width);
                        // Pages start side by side in x and at y 1000, far from their final y of 0
                        // until a slide-in or show sets y.
                        group.transform.anchoredPosition = new Vector2(rectTransform.rect.width * j, 1000);

                        int levelCount = Mathf.Min(numPerGroup, numLevels - countLevel);

                        MenuButtonContainer[] levelButtons = new MenuButtonContainer[levelCount];

                        // level
                        int numPlayed = 0;
                        for (int i = 0; i < levelCount; ++i)
                        {
                                levelButtons[i] = createLevelButton(countLevel + i, group.transform);
                                // Counts the levels on this page that have at least one play, for
                                // the bonus rule below.
                                if (worldInfo.levelOverviews[countLevel+i].numPlayed > 0)
                                        numPlayed++;
                        }
                        group.setButtons(levelButtons);

                        layoutButtons(group, space);

                        // A page's bonus level becomes available once 3 or more of its levels have
                        // been played.
                        var bonusLevelAvailable = numPlayed >= 3 ? true : false;

                        // The first page also needs a played level on the next page; the check
                        // looks at as many levels there as this page holds.
                        if (j == 0) {
                                bool nextPageLevelPlayed = false;
                                var nextPageStart = countLevel + levelCount;
                                for (int i = 0; i < levelCount; ++i)
                                {
                                        if (worldInfo.levelOverviews[nextPageStart + i].numPlayed > 0)
                                                nextPageLevelPlayed = true;                                        
                                }

                                if (!nextPageLevelPlayed)
                                        bonusLevelAvailable = false;
                        }

                        // Whether the bonus level can be played comes from the saved world data; a
                        // tester core forces both flags true.
                        var canPlayBonusLevel = worldInfo.levelGroupBonusLevel[j];
                        if (core != null && core.isTester) {
                                canPlayBonusLevel = true;
                                bonusLevelAvailable = true;
                        }

                        UpdateBonusLevelInfo(group, bonusLevelAvailable, canPlayBonusLevel);
                                                   
                        // no background
                        Image image = group.gameObject.GetComponent<Image>();
                        if (image != null)
                        {
                                image.enabled= false;
                        }

                        groups[j] = group;

                        countLevel += levelCount;
                }

                // Indicators are placed with no gap and every fill starts at 0.
                layoutIndicator(groups, 0);

                return groups;
        }

        /// <summary>
        /// Playable implies available: canPlay true sets both flags; otherwise availability is the
        /// computed value and playable is false.
        /// </summary>
        private void UpdateBonusLevelInfo(MenuLevelGroup group, bool available, bool canPlay)
        {
                group.bonusLevelAvailable = canPlay ? true : available ;
                group.bonusLevelPlayable = canPlay;
        }

        /// <summary>
        /// Lays buttons in a 3-column grid centered on the page origin, using the first button's
        /// size plus space for every cell. Example: buttons 200 x 150 with space 20 give w 220 and
        /// h 170; left is -330, so the columns sit at -220, 0 and 220, and rows start at y 255 and
        /// drop by 170 every third button.
        /// </summary>
        void layoutButtons(MenuLevelGroup group, float space)
        {
                float w = group.levelButtons[0].transform.rect.width + space;
                float h = group.levelButtons[0].transform.rect.height + space;

                float left = -w * 3 * 0.5f;
                float y = h * 1.5f;
                for (int i = 0; i < group.levelButtons.Length; ++ i)
                {
                        if (i % 3 == 0 && i > 0)
                        {
                                y -= h;
                        }
                        
                        group.levelButtons[i].transform.anchoredPosition = new Vector2(left + i % 3 * w + w * 0.5f, y);
                }
        }

        /// <summary>
        /// Lines the page indicators up in a row centered on 0. Example: 3 indicators 40 wide with
        /// space 0 give left -60 and x positions -40, 0 and 40.
        /// </summary>
        void layoutIndicator(MenuLevelGroup[] groups, float space)
        {
                float w = (groups[0].levelIndicator.transform as RectTransform).rect.width + space;

                float left = -w * groups.Length * 0.5f;

                for (int j = 0; j < groups.Length; ++ j)
                {
                        (groups[j].levelIndicator.transform as RectTransform).anchoredPosition = new Vector2(left + j * w + w * 0.5f, 0);
                        groups[j].indicatorFillValue = 0;
                }
        }

        MenuButtonContainer createLevelButton(int index, Transform parent)
        {
                RectTransform parentRT = transform as RectTransform;

                GameObject levelButton = Object.Instantiate(prefabLevelButton);
                MenuButtonContainer container = new MenuButtonContainer(levelButton);
                // The level name is built from the zero-based index: index 0 becomes Stage_1_1.
                container.button.setData("Stage_1_" + (index + 1), worldInfo, index, this);

                levelButton.transform.SetParent(parent);
                container.transform.SetScaleXY(1);

                return container;
        }

        /// <summary>
        /// Applies the entry side effects of a state, telling the menu and showing or hiding its
        /// elements, then records the state and its start time. SlideBack and SlideBackToPlayLevel
        /// hide the same elements and differ only in the menu callback.
        /// </summary>
        void setState(InternState s)
        {
                if (s == InternState.Show)
                {
                        menu.OnLevelSelectVisible();
                }
                else if (s == InternState.SlideBack)
                {
                        menu.OnLevelSelectBack();
                        if (showStatistic)
                        {
                                menu.elementStatisticLegend.setVisible(false);
                        }
                        menu.elementDeleteAll.setVisible(false);
                        menu.elementPageIndicator.setVisible(false);
                        menu.elementLevelSelectLabel.setVisible(false);
                }
                else if (s == InternState.SlideBackToPlayLevel)
                {
                        menu.OnLevelSelectedToPlay();
                        if (showStatistic)
                        {
                                menu.elementStatisticLegend.setVisible(false);
                        }
                        menu.elementDeleteAll.setVisible(false);
                        menu.elementPageIndicator.setVisible(false);
                        menu.elementLevelSelectLabel.setVisible(false);
                }
                else if (s == InternState.SlideIn)
                {
                        if (showStatistic)
                        {
                                menu.elementStatisticLegend.setVisible(true);
                        }
                        menu.elementPageIndicator.setVisible(true);
                }
                else if (s == InternState.SlideInDirectly)
                {
                        menu.elementPageIndicator.setVisible(true);
                }

                state = s;
                stateTime = time;
        }

        /// <summary>
        /// Runs one fixed step of the state machine, then updates the camera from the scroll and
        /// only then advances time, so a state set during this step starts at the time the step
        /// read.
        /// </summary>
        public void FixedUpdate()
        {
                if (state == InternState.SlideIn)
                {
                        // Progress over 0.6 s; 0.3 s after entering gives p 0.5. ty falls from
                        // referenceHeight toward 0 as p goes to 1.
                        float p = Mathf.Clamp01((time - stateTime) / 0.6f);
                        float ty = referenceHeight - Interpolate2.BackEaseOut(0f, referenceHeight, p);

                        foreach (MenuLevelGroup group in groups)
                        {
                                group.setY(ty);
                        }

                        if (p >= 1)
                        {
                                setState(InternState.Show);
                        }

                }
                else if (state == InternState.SlideBack || state == InternState.SlideBackToPlayLevel)
                {
                        // Same 0.6 s progress, but ty rises from 0 to referenceHeight so the pages
                        // leave upward.
                        float p = Mathf.Clamp01((time - stateTime) / 0.6f);

                        float ty = Interpolate2.BackEaseOut(0f, referenceHeight, p);

                        foreach (MenuLevelGroup group in groups)
                        {
                                group.setY(ty);
                        }

                        if (p >= 1)
                        {
                                // Only a plain back reports the screen as hidden; the play path
                                // already told the menu through OnLevelSelectedToPlay on entry.
                                if (state == InternState.SlideBack)
                                {
                                        menu.OnLevelSelectHidden();
                                }
                                setState(InternState.None);
                        }
                }
                else if (state == InternState.Show)
                {
                        // While not dragging, scrollX eases toward the page target through
                        // UtilMath.SmoothValue with factor 0.1 and snaps once within 1 unit, so
                        // the approach ends exactly on the target.
                        if (!pointerDown)
                        {
                                float x = - referenceGroupIndex * referenceWidth;
                                scrollX = UtilMath.SmoothValue(scrollX, x, 0.1f);
                                if (Mathf.Abs(scrollX - x) < 1)
                                {
                                        scrollX = x;
                                }
                        }

                        // During a drag scrollX stays put and the finger offset is added on top.
                        float finalX = scrollX + pointerDownOffset.x;

                        for (int i = 0; i < groups.Length; ++i)
                        {
                                groups[i].setX(referenceWidth * i + finalX);

                                // The current page's indicator fill eases toward 1 and every other
                                // one toward 0.
                                if (i == referenceGroupIndex)
                                {
                                        groups[i].indicatorFillValue = UtilMath.SmoothValue(groups[i].indicatorFillValue, 1, 0.1f);
                                }
                                else
                                {
                                        groups[i].indicatorFillValue = UtilMath.SmoothValue(groups[i].indicatorFillValue, 0, 0.1f);
                                }
                        }

                        // Hides the label set by OnBonusLevelButtonClicked once it has shown
                        // longer than showLabelDuration.
                        if ((time - showLabelSince) > showLabelDuration && menu.elementLevelSelectLabel.getVisibleState() == TutorialElementState.Visible) {
                                menu.elementLevelSelectLabel.setVisible(false);
                        }
                }
                else if (state == InternState.RotateStatisticCenterScrolling)
                {
                        // Before flipping, the current page is centered with the faster factor
                        // 0.3; RotateStatistic starts once the scroll is within 1 unit.
                        float x = - referenceGroupIndex * referenceWidth;
                        scrollX = UtilMath.SmoothValue(scrollX, x, 0.3f);

                        if (Mathf.Abs(scrollX - x) < 1)
                        {
                                setState(InternState.RotateStatistic);
                        }

                        float finalX = scrollX + pointerDownOffset.x;
                        
                        for (int i = 0; i < groups.Length; ++i)
                        {
                                groups[i].setX(referenceWidth * i + finalX);
                        }
                }
                else if (state == InternState.RotateStatistic)
                {
                        // Only the current page animates: each button starts 0.05 s after the
                        // previous one and turns 180 degrees over 0.6 s, from 0 to -180 when
                        // statistics turn on and from -180 to 0 when they turn off. Example: with
                        // 6 buttons the last starts at 0.25 s and ends at 0.85 s.
                        bool done = false;

                        MenuLevelGroup group = groups[referenceGroupIndex];
                        for (int i = 0; i < group.levelButtons.Length; ++i)
                        {
                                MenuButtonContainer container = group.levelButtons[i];

                                float rotateAmount = 180f;
                                float p = Mathf.Clamp01((time - stateTime - i * 0.05f) / 0.6f);

                                if (!showStatistic)
                                {
                                        container.rotation = -180 + Interpolate.EaseOutSine(0f, 1f, p, 1) * rotateAmount;
                                }
                                else
                                {
                                        container.rotation = -Interpolate.EaseOutSine(0f, 1f, p, 1) * rotateAmount;
                                }

                                // The last button starts latest, so its finishing means all have
                                // finished; updateRotationsNow then sets every page's buttons to
                                // the final angle so the other pages match.
                                if (i == group.levelButtons.Length - 1 && p >= 1)
                                {
                                        done = true;

                                        updateRotationsNow();
                                }
                        }

                        if (done)
                        {
                                setState(InternState.Show);
                        }
                }
                else if (state == InternState.SlideInDirectly)
                {
                        // No movement here: show has already placed the pages, and this only waits
                        // 0.6 s before Show.
                        float p = Mathf.Clamp01((time - stateTime) / 0.6f);

                        if (p >= 1)
                        {
                                setState(InternState.Show);
                        }
                }
                        
                updatePageScrolling();

                time += TimeEx.FixedGameDeltaTime;
        }
                
        /// <summary>
        /// Maps the visible scroll onto a camera position between 0 and 1, with a 500-unit margin
        /// at each end for overdrag. Example: width 1000 and 3 pages give btotal 3000; finalX 0
        /// maps to 500 / 3000, the last page at -2000 maps to 2500 / 3000, and an overdrag of +200
        /// on the first page maps to 300 / 3000.
        /// </summary>
        private void updatePageScrolling()
        {
                float border = 500;
                float btotal = referenceWidth * (groups.Length-1) + border*2;
                
                float finalX = scrollX + pointerDownOffset.x;

                finalX = finalX < 0 ? border + Mathf.Abs(finalX) : border - Mathf.Min(border, finalX);
                finalX = finalX > btotal ? btotal : finalX;

                menu.setCameraX(finalX / btotal);
        }

        /// <summary>
        /// Snaps every button on every page to the rotation of the current mode: 0 normally, -180
        /// while statistics are shown.
        /// </summary>
        void updateRotationsNow()
        {
                foreach (MenuLevelGroup group in groups)
                {
                        for (int i = 0; i < group.levelButtons.Length; ++i)
                        {
                                MenuButtonContainer container = group.levelButtons[i];

                                if (!showStatistic)
                                {
                                        container.rotation = 0;
                                }
                                else
                                {
                                        container.rotation = -180;
                                }
                        }
                }
        }

        public MenuControl menu
        {
                get
                {
                        return this._menu;
                }
        }

        /// <summary>
        /// Ignored unless in Show, so a back press during an animation is dropped.
        /// </summary>
        public void OnBackClicked()
        {
                if (state != InternState.Show)
                {
                        return;
                }

                setState(InternState.SlideBack);
        }

        /// <summary>
        /// Toggles the statistic view only from Show: the legend and the delete-all element follow
        /// the new flag, and the page is centered before the buttons flip.
        /// </summary>
        public void OnStatisticsClicked()
        {
                if (state != InternState.Show)
                {
                        return;
                }

                showStatistic = !showStatistic;

                // show
                menu.elementStatisticLegend.setVisible(showStatistic);                

                setState(InternState.RotateStatisticCenterScrolling);

                menu.elementDeleteAll.setVisible(showStatistic);
        }

        /// <summary>
        /// Only records the click; deferredTap decides at the end of the frame whether to play it.
        /// </summary>
        public void OnLevelButtonClicked(MenuLevelButton which)
        {
                clickButton = which;
                clickButtonTime = time;
        }

        /// <summary>
        /// Uses the current page's bonus flags: available but not playable shows a label naming the
        /// page's level range; available and playable records the return state in core and starts
        /// bonus level referenceGroupIndex + 1. Example: page 1 names levels 7-12 and starts bonus
        /// level 2.
        /// </summary>
        public void OnBonusLevelButtonClicked(MenuBonusLevelButton which)
        {
                if (groups[referenceGroupIndex].bonusLevelAvailable && !groups[referenceGroupIndex].bonusLevelPlayable) {
                        var groupLevelNames = "1-6";
                        // Pages past index 2 keep the 1-6 text.
                        if (referenceGroupIndex == 1) {
                                groupLevelNames = "7-12";
                        } else if (referenceGroupIndex == 2) {
                                groupLevelNames = "13-18";
                        }
                        menu.textLevelSelectLabel.text = ValnerelI18N.instance.getTranslatedFormat(ValnerelI18N.Keys.bonus_level_need_all, groupLevelNames);
                        menu.elementLevelSelectLabel.setVisible(true);
                        showLabelSince = time;
                }
                if (groups[referenceGroupIndex].bonusLevelAvailable && groups[referenceGroupIndex].bonusLevelPlayable) {
                        core.lastMenuState = "LEVEL_SELECT";
                        core.lastPlayedLevel = -1;
                        core.startBonusLevel(referenceGroupIndex + 1);
                }
        }

        bool canSwipe()
        {
                return state == InternState.Show && !DisableSwipe;
        }

        /// <summary>
        /// Starts a drag: stores the start point in virtual pixels, clears the offset and makes the
        /// page nearest the center the current one, so a drag begun while pages are still easing
        /// continues from the visible page.
        /// </summary>
        public TouchCapture onTouchSwipeStart(Vector2 worldInputPosition)
        {
                if (!canSwipe())
                {
                        return TouchCapture.None;
                }

                pointerDown = true;
                pointerDownPosition.Set(virtualMouseX, virtualMouseY);

                pointerDownOffset.Set(0, 0);
                pointerDownTime = time;

                // find group closer to center
                float minX = 4711;
                int minIndex = -1;
                for (int j = 0; j < groups.Length; ++ j)
                {
                        if (Mathf.Abs(groups[j].transform.anchoredPosition.x) < minX)
                        {
                                minIndex = j;
                                minX = Mathf.Abs(groups[j].transform.anchoredPosition.x);
                        }
                }

                if (minIndex > -1)
                {
                        setReferenceGroupIndex(minIndex);
                }

                return TouchCapture.None;
        }

        public void onTouchSwipeUpdate(Vector2 worldInputPosition)
        {
                if (!canSwipe())
                {
                        return;
                }

                // Offset from the drag start, in virtual pixels.
                pointerDownOffset.x = virtualMouseX - pointerDownPosition.x;
                pointerDownOffset.y = virtualMouseY - pointerDownPosition.y;

                // clamp borders
                float borderLeft = 0;
                // Overdrag past the first page (total x above 0) or past the last page (last
                // page's x below 0) goes into borderLeft. Example: 3 pages of width 1000 on the
                // last page, scrollX -2000 and offset -150 give 2000 - 2000 - 150 = -150, so the
                // offset ends at 0.
                if (scrollX + pointerDownOffset.x > 0)
                {
                        borderLeft = scrollX + pointerDownOffset.x;
                }

                float borderRight = groups.Length - 1;
                if (borderRight * referenceWidth + scrollX + pointerDownOffset.x < 0)
                {
                        borderLeft = borderRight * referenceWidth + scrollX + pointerDownOffset.x;
                }
                // borderLeft holds how far the drag passes either end; taking it off stops the pages
                // there.
                pointerDownOffset.x -= borderLeft;
        }

        /// <summary>
        /// Ends a drag: scrollX takes over the offset so pages stay where released, a drag of more
        /// than 110 units moves to the next or previous page within bounds, and Show then eases
        /// scrollX to the new target. Example: an offset of -150 on page 0 moves to page 1.
        /// </summary>
        public void onTouchSwipeEnd(Vector2 worldInputPosition)
        {
                if (!canSwipe())
                {
                        return;
                }

                scrollX += pointerDownOffset.x;

                float flipDistance = 110;
                if (pointerDownOffset.x < -flipDistance)
                {
                        if (referenceGroupIndex < groups.Length-1)
                        {
                                setReferenceGroupIndex(referenceGroupIndex+1);
                        }
                }
                if (pointerDownOffset.x > flipDistance)
                {
                        if (referenceGroupIndex > 0)
                        {
                                setReferenceGroupIndex(referenceGroupIndex-1);
                        }
                }

                pointerDown = false;
                pointerDownOffset.Set(0, 0);

                // A swipe shorter than 0.3 s that moved less than 25 virtual pixels is handled as
                // a tap.
                if (time - pointerDownTime < 0.3f) {
                        if ((new Vector2(virtualMouseX - pointerDownPosition.x, virtualMouseY - pointerDownPosition.y)).magnitude < 25) {
                                StartCoroutine(deferredTap());
                        }
                }
        }

        /// <summary>
        /// Also stores the page in core.lastLevelGroupIndex and refreshes the bonus button for it.
        /// </summary>
        public void setReferenceGroupIndex(int refGroup)
        {
                referenceGroupIndex = refGroup;

                core.lastLevelGroupIndex = refGroup;

                UpdateBonusLevelButton();
        }

        /// <summary>
        /// Picks one of three bonus button looks from the current page's flags: unavailable,
        /// playable, or available but not yet playable.
        /// </summary>
        void UpdateBonusLevelButton ()
        {
                if (!groups[referenceGroupIndex].bonusLevelAvailable)
                {
                        bonusLevelButton.ShowUnavailable();
                }
                else if (groups[referenceGroupIndex].bonusLevelAvailable && groups[referenceGroupIndex].bonusLevelPlayable)
                {
                        bonusLevelButton.ShowPlayble();
                }
                else if (groups[referenceGroupIndex].bonusLevelAvailable && !groups[referenceGroupIndex].bonusLevelPlayable)
                {
                        bonusLevelButton.ShowNotPlayble();
                }
        }

        public void onTouchStart(Vector2 worldInputPosition)
        {
        }

        /// <summary>
        /// Taps count only in Show; the level choice itself waits for deferredTap.
        /// </summary>
        public TouchCapture onTouchTap(Vector2 worldInputPosition)
        {
                if (state != InternState.Show)
                {
                        return TouchCapture.None;
                }

                StartCoroutine(deferredTap());
                return TouchCapture.Capture;
        }

        /// <summary>
        /// Waits until the end of the frame so a button click from the same tap has been recorded,
        /// then plays it if the click is under 0.05 s old. A core that disallows playing stops it;
        /// otherwise the button must be playable or the core a tester.
        /// </summary>
        IEnumerator deferredTap ()
        {
                yield return new WaitForEndOfFrame();
                if (time - clickButtonTime < 0.05f && clickButton)
                {
                        Debug.Log("Play level " + clickButton.name);

                        if (core != null && !core.allowPlayingTheGame())
                        {
                                yield break;
                        }
                        if (clickButton.canPlay() || core.isTester) {
                                playLevel = clickButton.LevelName;
                                playLevelIndex = clickButton.LevelIndex;
                                setState(InternState.SlideBackToPlayLevel);
                                menu.OnLevelSelectedToPlay();
                        }
                }
                yield break;
        }

        public string PlayLevel
        {
                get
                {
                        return playLevel;
                }
        }

        public int PlayLevelIndex
        {
            get
            {
                return playLevelIndex;
            }
        }

        public void onTouchUpdate(Vector2 worldInputPosition)
        {
        }

        public void onTouchEnd(Vector2 worldInputPosition)
        {
        }

        public int getTouchPriority()
        {
                return 1;
        }
        
        /// <summary>
        /// Mouse position scaled from screen pixels to the Main rect's size. Example: a Main rect
        /// 1920 wide on a 960-pixel screen gives a factor of 2, so mouse x 100 becomes 200.
        /// </summary>
        float virtualMouseX
        {
                get
                {
                        return Input.mousePosition.x * pixelToVirtualPixelX;
                }
        }

        float virtualMouseY
        {
                get
                {
                        return Input.mousePosition.y * pixelToVirtualPixelY;
                }
        }

        float virtualWidth
        {
                get
                {
                        return referenceTransform.rect.width;
                }
        }

        float virtualHeight
        {
                get
                {
                        return referenceTransform.rect.height;
                }
        }

        float pixelToVirtualPixelX
        {
                get
                {
                        return virtualWidth / Screen.width;
                }
        }

        float pixelToVirtualPixelY
        {
                get
                {
                        return virtualHeight / Screen.height;
                }
        }
                
        /// <summary>
        /// States of the screen; FixedUpdate animates each one and setState applies its entry side
        /// effects.
        /// </summary>
        enum InternState
        {
                None, 
                SlideIn,
                SlideInDirectly,

                Show, 

                SlideBack,
                SlideBackToPlayLevel,
                
                RotateStatisticCenterScrolling,
                RotateStatistic,

        }
}

/// <summary>
/// Wraps one level button object with its MenuLevelButton, its RectTransform and its Short and Long
/// children; rotation decides which child is visible.
/// </summary>
class MenuButtonContainer
{
        public readonly GameObject gameObject;
        public readonly MenuLevelButton button;
        public readonly RectTransform transform;

        public readonly GameObject shortButton;
        public readonly GameObject longButton;

        float _rotation;
        
        public MenuButtonContainer(GameObject go)
        {
                this.gameObject = go;

                this.button = go.GetComponent<MenuLevelButton>();
                this.transform = go.transform as RectTransform;

                this.shortButton = UtilEngine.findChild(go, "Short");
                this.longButton = UtilEngine.findChild(go, "Long");
        }
        
        /// <summary>
        /// Past -90 degrees the Long child replaces Short, and the applied X rotation is shifted by
        /// -180 so the Long child appears face-on at -180. Example: -180 gives SetRotX(-360); -45
        /// shows Short tilted -45; -135 shows Long at -315. The activeSelf checks switch children
        /// only when the side changes.
        /// </summary>
        public float rotation
        {
                get
                {
                        return _rotation;
                }
                set
                {
                        if (value < -90 && !longButton.activeSelf)
                        {
                                longButton.SetActive(true);
                                shortButton.SetActive(false);
                        }
                        else if (value >= -90 && !shortButton.activeSelf)
                        {
                                longButton.SetActive(false);
                                shortButton.SetActive(true);
                        }

                        this._rotation = value;
                        this.transform.SetRotX(_rotation < -90 ? _rotation - 180 : _rotation);
                }
        }
}

/// <summary>
/// One page: its root object, the buttons placed on it, its page indicator with a fill child named
/// full, and the bonus-level flags set by UpdateBonusLevelInfo.
/// </summary>
class MenuLevelGroup
{
        public GameObject gameObject;
        public RectTransform transform;

        public MenuButtonContainer[] levelButtons;

        public GameObject levelIndicator;
        GameObject indicatorFill;

        public bool bonusLevelAvailable;
        public bool bonusLevelPlayable;

        public MenuLevelGroup(GameObject go, GameObject indicator)
        {
                this.gameObject = go;
                this.transform = go.transform as RectTransform;

                this.levelIndicator = indicator;
                this.indicatorFill = UtilEngine.findChild(indicator, "full");
        }

        public void setX(float x)
        {
                transform.anchoredPosition = new Vector2(x, transform.anchoredPosition.y);
        }

        public void setY(float y)
        {
                transform.anchoredPosition = new Vector2(transform.anchoredPosition.x, y);
        }

        public void setButtons(MenuButtonContainer[] levelButtons)
        {
                this.levelButtons = levelButtons;
        }

        /// <summary>
        /// The fill is the X scale of the full child; setting clamps to 0..1 and applies the value
        /// to both X and Y scale.
        /// </summary>
        public float indicatorFillValue
        {
                get
                {
                        return indicatorFill.transform.GetScaleX();
                }
                set
                {
                        indicatorFill.transform.SetScaleXY(Mathf.Clamp01(value));
                }
        }
}
