/*
 * Keeps the main window's preset combo, toolbar buttons, pause and resume menu items and
 * empty-list hint in step with the download list and stored settings. LoadPresetSelection rebuilds
 * the combo. For some programs it puts a placeholder item first, then appends presets through
 * SetActionComboItems, restores a selection and lets ApplySelectedPreset fill the placeholder from
 * the stored desired quality. RefreshToolbarState, UpdateItemStatus and UpdateEmptyState re-enter
 * themselves on the UI thread with Invoke before reading downloadView.Items. RefreshToolbarState
 * also runs under syncLock and drops autoDownloadPending and downloadItems whenever the action
 * button ends up visible.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadPresetSelection()
        {
            if (DvsMain.Log.IsTraceEnabled)
            {
                DvsMain.Log.Trace("InitActionCombo");
            }

            // For FreeInstagramDownload the combo is filled by LoadPresetList instead, and none of
            // the steps below run.
            if (Programs.GetProgramID(Id) == Programs.ID.FreeInstagramDownload)
            {
                LoadPresetList();
                return;
            }

            // The selection is read before Clear, so the same index can be selected again after
            // the rebuild.
            int actionIndex = comboBoxPresets.SelectedIndex;

            comboBoxPresets.Items.Clear();

            string showTxt = null;
            // For these three programs a placeholder with a null preset and the desired-quality
            // caption takes index 0, so every preset item sits one index higher than in
            // presets.Presets.
            switch (Programs.GetProgramID(Id))
            {
                case Programs.ID.FreeYTVDownloaderClassic:
                case Programs.ID.FreeDailymotionDownload:
                case Programs.ID.FreeCoubDownload:
                    showTxt = (string)GetDesiredQualityCaption();
                    comboBoxPresets.Items.Add(new ComboBoxItem<Preset>(null, showTxt));
                    break;
            }

            SetActionComboItems(presets.Presets);

            // The stored LastPresetIndex is used only when nothing was selected before the
            // rebuild, with the combo's current SelectedIndex as the fallback.
            if (actionIndex == -1)
            {
                actionIndex = GetProvider().get<int>(Defs.PN.LastPresetIndex.ToString(), comboBoxPresets.SelectedIndex);
            }

            var items = comboBoxPresets.Items;
            int itemsCount = items.Count;
            // Clamps the index to the rebuilt list: an empty combo gives -1, and a missing or
            // too-large index (for example 7 with 5 items) gives 0.
            if (0 >= itemsCount)
            {
                actionIndex = -1;
            }
            else if (actionIndex == -1 || actionIndex > itemsCount - 1)
            {
                actionIndex = 0;
            }

            // SelectedIndexChanged was re-attached to SyncPresetSelection by SetActionComboItems,
            // so this assignment can reach that handler.
            comboBoxPresets.SelectedIndex = actionIndex;

            // Runs after the selection is set because it acts only when index 0 is selected.
            ApplySelectedPreset();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ApplySelectedPreset()
        {
            Preset preset = null;
            // Only the placeholder at index 0 is filled. Any other selection leaves all items
            // unchanged.
            if (comboBoxPresets.SelectedIndex != 0)
            {
                return;
            }

            // FreeCoubDownload also gets a placeholder but returns here, so its placeholder keeps
            // the null preset.
            if (Programs.GetProgramID(Id) != Programs.ID.FreeYTVDownloaderClassic
                && Programs.GetProgramID(Id) != Programs.ID.FreeDailymotionDownload)
            {
                return;
            }

            IList<Preset> list = qualityPresets.Presets;

            // The stored value is an index into qualityPresets.Presets, not into the combo; for
            // example, 2 with four quality presets selects list[2].
            int presetIndex = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());
            // A stored quality index outside qualityPresets, including the negative case, leaves the
            // placeholder with a null preset rather than throwing.
            if (presetIndex < 0 || presetIndex >= list.Count)
            {
                preset = null;
            }
            else
            {
                preset = list[presetIndex];
            }
            (comboBoxPresets.Items[0] as ComboBoxItem<Preset>).Value = preset;
        }

        /// <summary>
        /// Adds an item to the action combo for each preset of the specified list.
        /// The item text is taken from the presets resources when present.
        /// </summary>
        /// <param name="presets">The collection of actions for adding to the action combo</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SetActionComboItems(IList<Preset> presets)
        {
            if (DvsMain.Log.IsTraceEnabled)
            {
                DvsMain.Log.Trace("Setting Action Combo");
            }

            // Detaching before adding items keeps SyncPresetSelection out of the build. Removing
            // before adding also leaves exactly one subscription when this method is called again.
            comboBoxPresets.SelectedIndexChanged -= new EventHandler(SyncPresetSelection);
            ResourceManager presetsRM = new ResourceManager("AlnoZa.PresetsResource.strings.Presets", typeof(AlnoZa.Resources.CommonData).Assembly);
            foreach (Preset p in presets)
            {
                // Fallback text used when the resources hold nothing for this preset; a Category
                // of MP4 and a Name of HD give "Action - MP4 - HD".
                string description = string.Format("{0} - {1} - {2}", "Action", p.Category, p.Name);

                // The match is case-sensitive, so only a Name containing lowercase "audio" picks
                // the audio key. The lookup name then reads like
                // "MP4.id_CategoryHighlightingAudio".
                string key = p.Name.Contains("audio") ? "id_CategoryHighlightingAudio" : "id_CategoryHighlightingVideo";
                string resourceName = string.Format("{0}.{1}", p.Category, key);
                string highlighting = presetsRM.GetString(resourceName);
                comboBoxPresets.Items.Add(
                    new ComboBoxItem<Preset>(p, string.IsNullOrEmpty(highlighting) ? description : highlighting));
            }
            comboBoxPresets.SelectedIndexChanged += new EventHandler(SyncPresetSelection);

            if (DvsMain.Log.IsTraceEnabled)
            {
                DvsMain.Log.Trace("Setting action combo complete");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshToolbarState()
        {
            // May be called off the UI thread; Invoke runs the same method on the UI thread and
            // waits for it to finish.
            if (InvokeRequired)
            {
                this.Invoke(new RefreshToolbarHandler(RefreshToolbarState));
                return;
            }

            lock (syncLock)
            {
                // Captured before the buttons change, so UpdateProgress receives the pause
                // button's previous visibility.
                bool isPauseVisible = pauseButton.Visible;
                bool isThereLinksNow = false;
                bool isDownloading = false;
                bool isOpeningInfoNow = false;

                // Stops scanning early once all three flags are true; otherwise every item is
                // checked.
                foreach (DliItem tItem in downloadView.Items)
                {
                    if (ValidateItemForDownload(tItem, false))
                    {
                        isThereLinksNow = true;
                    }

                    if (tItem.IsInProgress)
                    {
                        isDownloading = true;
                    }

                    if (tItem.State == DliItem.ItemState.Opening)
                    {
                        isOpeningInfoNow = true;
                    }

                    if (isThereLinksNow && isDownloading && isOpeningInfoNow)
                    {
                        break;
                    }
                }

                // && binds tighter than ||, so this is isDownloading || (isOpeningInfoNow &&
                // autoDownloadPending). Items that are only opening, with no pending
                // auto-download, therefore show the action button.
                bool isWorking = isDownloading || isOpeningInfoNow && autoDownloadPending;
                if (isWorking)
                {
                    pauseButton.Visible = true;
                    actionButton.Visible = false;
                }
                else
                {
                    actionButton.Visible = true;
                    pauseButton.Visible = false;
                }

                // Enabled only if at least one item passes ValidateItemForDownload; an empty list
                // disables it.
                actionButton.Enabled = isThereLinksNow;

                // Once the action button is showing, the pending auto-download flag and the
                // collected downloadItems are both dropped.
                if (actionButton.Visible)
                {
                    autoDownloadPending = false;
                }
                if (actionButton.Visible)
                {
                    downloadItems.Clear();
                }

                // The combo is enabled exactly when the pause button is hidden, so the preset
                // cannot change while work is shown as running.
                SetComboEnabled(!pauseButton.Visible);

                appExtender.DoAction(Defs.ACT.UpdateSize, this, EstimateDownloadSizeMb(), null, null);

                UpdateProgress(isPauseVisible);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateItemStatus()
        {
            if (InvokeRequired)
            {
                this.Invoke(new UpdateItemStatusHandler(UpdateItemStatus));
                return;
            }

            if (DvsMain.Log != null && DvsMain.Log.IsTraceEnabled)
            {
                DvsMain.Log.Trace("configureActionCombo");
            }

            // Acts only while the action button is visible; while the pause button shows, the
            // enabled state is left as it is.
            if (!actionButton.Visible)
            {
                return;
            }

            // Enables the button at the first item that validates, or that is Opening with a
            // non-empty title. Unlike RefreshToolbarState, titled opening items count here. If no
            // item qualifies, including an empty list, the button is disabled.
            foreach (DliItem item in downloadView.Items)
            {
                if (ValidateItemForDownload(item, false))
                {
                    actionButton.Enabled = true;
                    return;
                }

                if (item.State != DliItem.ItemState.Opening)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(item.Title))
                {
                    continue;
                }

                actionButton.Enabled = true;
                return;
            }

            actionButton.Enabled = false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateMenuStates()
        {
            if (DvsMain.Log.IsTraceEnabled)
            {
                DvsMain.Log.Trace("UpdateMenuStates");
            }

            bool isActiveEnabled = false;
            bool isPausedEnabled = false;

            // Downloading, Processing and Enqueued count as active and Paused counts as paused.
            // Other states count as neither, and the loop stops once both flags are set.
            foreach (DliItem item in downloadView.Items)
            {
                switch (item.State)
                {
                    case DliItem.ItemState.Downloading:
                    case DliItem.ItemState.Processing:
                    case DliItem.ItemState.Enqueued:
                        isActiveEnabled = true;
                        break;
                    case DliItem.ItemState.Paused:
                        isPausedEnabled = true;
                        break;
                }

                if (isActiveEnabled && isPausedEnabled)
                {
                    break;
                }
            }

            // Set from all items; the pause and resume items for the selection further down look only at the
            // selected items.
            menuItemPause.Enabled = isActiveEnabled;
            openFolderMenuItem2.Enabled = isActiveEnabled;
            menuItemResume.Enabled = isPausedEnabled;
            stopMenuItem.Enabled = isPausedEnabled;

            // Reset so the selection scan starts fresh; with nothing selected, both selection
            // items end up disabled.
            isActiveEnabled = false;
            isPausedEnabled = false;

            foreach (DliItem item in downloadView.SelectedItems)
            {
                switch (item.State)
                {
                    case DliItem.ItemState.Downloading:
                    case DliItem.ItemState.Processing:
                    case DliItem.ItemState.Enqueued:
                        isActiveEnabled = true;
                        break;
                    case DliItem.ItemState.Paused:
                        isPausedEnabled = true;
                        break;
                }

                if (isActiveEnabled && isPausedEnabled)
                {
                    break;
                }
            }

            menuItemPauseSelected.Enabled = isActiveEnabled;
            menuItemResumeSelected.Enabled = isPausedEnabled;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateEmptyState()
        {
            if (InvokeRequired)
            {
                this.Invoke(new UpdateEmptyStateHandler(UpdateEmptyState));
                return;
            }

            if (DvsMain.Log != null)
            {
                DvsMain.Log.Trace("UpdateEmptyState");
            }

            // Hides the startup control once the list has any item; nothing here shows it again.
            if (downloadView.Items.Count != 0)
            {
                startupControl.Visible = false;
            }

            // The hint panel needs an empty list, CanShowEmptyHint, a hidden startup control and
            // no visible please-wait form.
            bool isEnabled = downloadView.Items.Count == 0
                && CanShowEmptyHint()
                && !startupControl.Visible
                && (pleaseWaitForm == null || !pleaseWaitForm.Visible);

            emptyPanel.Visible = isEnabled;

            UpdateProgramUi();

            LayoutControls2();

            // Unlike the panel, the label's condition ignores the startup control and the
            // please-wait form.
            emptyLabel.Visible = downloadView.Items.Count == 0 && CanShowEmptyHint();
        }
    }
}
