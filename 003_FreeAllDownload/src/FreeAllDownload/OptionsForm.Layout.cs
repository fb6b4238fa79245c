/*
 * Lays out and fills the options dialog's tab controls: the header, the acceleration connection
 * count, the output checkboxes, the premium tab's activation area, the link targets, the proxy
 * enable states and the title. LayoutTabControls refreshes the GPU info and the title, moves
 * controls, and places the activation info label according to the activation flag read from
 * provider. BuildOptionControlList saves the subscription link's first top position in
 * subscriptionLinkTop and shifts the link from that base on each call. UpdateLinkTexts rebuilds
 * each link label's targets. SetNecessaryTab stores a tab choice that GetNecessaryTabPage later
 * maps to a page.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using AlnoZa.AppFxApi;
using AlnoZa.DialogForms;
using AlnoZa.Utils;

namespace FreeAllDownload
{
	public partial class OptionsForm : AlnoZa.DialogForms.OptionsFormBase
	{
		#region FUNCTIONS

		private void LayoutTabControls( bool all = false )
		{
			UpdateGpuInfo( );
			SetTitleText( );

			headerRightControl.Left = tabControl.Right - headerRightControl.Width;

			if ( all )
			{
				// The up-down takes the larger of two lefts: 16 px past connectionsLabel, or 18 px
				// before the GPU logo. For example, a label right edge of 100 gives 116, and a
				// logo left of 300 with a width of 50 gives 232, so 232 wins and the label is
				// never overlapped.
				int minLeft = connectionsLabel.Right + 16;
				int alignedLeft = GpuLogoPictureBox.Left - AccelerationConnectionsUpDown.Width - 18;

				AccelerationConnectionsUpDown.Location = new Point( Math.Max( minLeft, alignedLeft ), AccelerationConnectionsUpDown.Top );
			}

			UpdateOptionControls( );
			UpdateFormatInfo( presetCombo, null );

			// With the M3U option off, the iTunes checkbox moves up into the M3U checkbox's slot,
			// and the priority combo sits 3 px above it.
			if ( !provider.get<bool>( Defs.PN.EnableM3UOption.ToString( ) ) )
			{
				iTunesCheckBox.Top = m3uCheckBox.Top;
				conversionPriorityComboBox.Top = m3uCheckBox.Top - 3;
			}

			bool isActivated = provider.getBool( Defs.PN.IsActivated.ToString( ) );

			if ( isActivated )
			{
				// Sizes the link label to its measured text height plus 2 px, using the premium
				// tab's graphics, which is disposed right after.
				Graphics graphics = premiumTabPage.CreateGraphics( );

				subscriptionLinkLabel.Height = (int)graphics.MeasureString( subscriptionLinkLabel.Text, subscriptionLinkLabel.Font ).Height + 2;
				graphics.Dispose( );
			}

			// When activated, the label goes 10 px below the subscription link; otherwise it goes
			// 14 px below the serial box.
			activationInfoLabel.Top = ( isActivated ? subscriptionLinkLabel.Top + subscriptionLinkLabel.Height + 10 : serialTextBox.Top + serialTextBox.Height + 14 );
		}

		/// <summary>
		/// TimeSpan.Days truncates toward zero, so 1.5 days left gives 1 and half a day past expiry
		/// gives 0. A missing expiry falls back to default(DateTime) and gives a large negative
		/// count.
		/// </summary>
		private int GetDaysUntilExpiry()
		{
			DateTime expiryDate = provider.get<DateTime>( Defs.PN.ExpiryDate.ToString( ), default( DateTime ) );
			TimeSpan ts = expiryDate - DateTime.Now;

			return ts.Days;
		}

		private void BuildOptionControlList( )
		{
			int offset;

			// Zero means the base top has not been captured yet. Saving it once lets later calls
			// apply the offset to the same base instead of moving the link further each time.
			if ( subscriptionLinkTop == 0 )
			{
				subscriptionLinkTop = subscriptionLinkLabel.Top;
			}

			bool isActivated = provider.getBool( Defs.PN.IsActivated.ToString( ) );
			int days = GetDaysUntilExpiry( );

			if ( isActivated )
			{
				// Zero or fewer days shows the expired text, which also covers less than one full
				// day remaining.
				if ( days > 0 )
				{
					expiryLabel.Text = string.Format( StringResources.SubscriptionDaysLeftFormat, days );
				}
				else
				{
					expiryLabel.Text = StringResources.SubscriptionExpired;
				}
			}

			offset = 3;

			if ( this.dpiX > 96f )
			{
				subscriptionLinkLabel.Font = connectionsLabel.Font;
			}

			// Not activated: a text of 137 or more characters is raised 9 px, and a shorter one 3
			// px; an activated link moves 3 px down.
			if ( !isActivated )
			{
				if ( subscriptionLinkLabel.Text.Length >= 137 )
				{
					offset = -9;
				}
				else
				{
					offset = -3;
				}
			}

			subscriptionLinkLabel.Top = subscriptionLinkTop + offset;

			expiryLabel.Visible = isActivated;
			subscriptionLinkLabel.Visible = !isActivated;
			// The serial entry row shows only when not activated, while the expiry label shows
			// only when activated.
			serialLabel.Visible = serialTextBox.Visible = submitButton.Visible = !isActivated;

			if ( isActivated )
			{
				Graphics graphics = premiumTabPage.CreateGraphics( );

				subscriptionLinkLabel.Height = (int)graphics.MeasureString( subscriptionLinkLabel.Text, subscriptionLinkLabel.Font ).Height + 2;
				graphics.Dispose( );
			}

			activationInfoLabel.Top = ( isActivated ? subscriptionLinkLabel.Top + subscriptionLinkLabel.Height + 10 : serialTextBox.Top + serialTextBox.Height + 14 );

			if ( isActivated )
			{
				AccelerationConnectionsUpDown.Maximum = Main.MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION;
			}
		}

		private void UpdateLinkTexts()
		{
			// Each label's Links collection is cleared before adding, so repeated calls do not
			// stack link ranges.
			managePaymentsLinkLabel.Links.Clear( );

			string siteUrl = LocaleUtils.FormatBrareniaStringWithCultureName( BrareniaUrls.CompanyWwwRootUrlLangTemplate, false, 0 );

			if ( siteUrl[ siteUrl.Length - 1 ] != '/' )
			{
				siteUrl += StringTable.StringTable.GetString( 45616 );
			}

			string managePaymentsUrl = siteUrl + BrareniaUrls.GuidesUrlPart + StringTable.StringTable.GetString( 45622 );

			managePaymentsLinkLabel.Links.Add( 0, managePaymentsUrl.Length, managePaymentsUrl );

			activationLinkLabel.Links.Clear( );

			string activationUrl = LocaleUtils.FormatBrareniaStringWithCultureID( BrareniaUrls.CompanyWwwRootUrlLangTemplate, Thread.CurrentThread.CurrentUICulture.Name, false, 0, false );

			if ( !activationUrl.EndsWith( StringTable.StringTable.GetString( 45744 ) ) )
			{
				activationUrl += StringTable.StringTable.GetString( 45750 );
			}

			// A null app title becomes empty before the replacement is applied, so the
			// concatenation cannot fail on it.
			activationUrl = activationUrl + BrareniaUrls.GuidesUrlPart
				+ ( provider.getString( Defs.PN.AppTitle.ToString( ) ) ?? "" ).Replace( StringTable.StringTable.GetString( 45756 ), StringTable.StringTable.GetString( 45762 ) )
				+ StringTable.StringTable.GetString( 45768 );

			activationLinkLabel.Links.Add( 0, activationUrl.Length, activationUrl );

			AccelerationLinkLabel.Links.Clear( );
			// The acceleration link opens the same address as the activation link.
			AccelerationLinkLabel.Links.Add( 0, activationUrl.Length, activationUrl );

			subscriptionLinkLabel.Links.Clear( );

			string separator = StringTable.StringTable.GetString( 45780 );
			string priceText = string.Format( StringResources.BuySubscriptionFormat, Main.SUBSCRIPTION_PRICE )
				.Replace( StringTable.StringTable.GetString( 45786 ), StringTable.StringTable.GetString( 45794 ) );

			// The formatted text is split at its first '|'. The trimmed part before it is plain
			// text, and the part after becomes the link, joined by the separator. If there is no
			// '|', the label keeps its old text and no links.
			int pos = priceText.IndexOf( '|' );

			if ( pos == -1 )
			{
				return;
			}

			string textBeforeLink = priceText.Substring( 0, pos ).Trim( );
			string linkText = priceText.Substring( pos + 1 );

			subscriptionLinkLabel.Text = textBeforeLink + separator + linkText;
			// The link starts after the plain text and the separator. For example, "Buy" (3) with
			// a one-character separator gives a start of 4.
			subscriptionLinkLabel.Links.Add( textBeforeLink.Length + separator.Length, linkText.Length, OptionsForm.LinkType.BuySubscription );
		}

		private void UpdateProxyControls()
		{
			// Index 0 disables every mode option. Only index 2 also enables the custom proxy
			// controls.
			bool proxySelected = proxyModeComboBox.SelectedIndex > 0;
			bool customProxySelected = proxyModeComboBox.SelectedIndex == 2;

			customProxyControl1.Enabled = customProxySelected;
			customProxyControl2.Enabled = customProxySelected;
			customProxyControl3.Enabled = customProxySelected;
			customProxyControl4.Enabled = customProxySelected;

			proxyControl1.Enabled = proxySelected;
			proxyControl2.Enabled = proxySelected;
			proxyControl3.Enabled = proxySelected;
			proxyControl4.Enabled = proxySelected;
		}

		private void SetTitleText( )
		{
			string originalName = StringResources.OriginalName;
			// The title is shortened to fit the label before it is inserted into the format
			// string.
			string title = TruncateTextToWidth( MakeName( originalName, true ) );

			titleLabel.Text = string.Format( StringTable.StringTable.GetString( 45800 ), title );
			UpdateHeaderLayout( );
			toolTip.SetToolTip( titleLabel, titleLabel.Text.Replace( StringTable.StringTable.GetString( 45814 ), StringTable.StringTable.GetString( 45822 ) ) );
		}

		/// <summary>
		/// Each pass cuts one more trailing character from the original text, appends a
		/// string-table suffix and measures again. It stops once the width is at most the label
		/// width minus 40, so a 20-character text tries 19 characters plus the suffix, then 18, and
		/// so on.
		/// </summary>
		private string TruncateTextToWidth( string text )
		{
			string result = text;

			int maxwidth = titleLabel.Size.Width - 40;
			int i = 0;

			int width = (int)this.GetGraphics( ).MeasureString( result, titleLabel.Font ).Width;

			while ( width > maxwidth )
			{
				result = text.Substring( 0, text.Length - i++ - 1 );
				result += StringTable.StringTable.GetString( 45828 );

				width = (int)this.GetGraphics( ).MeasureString( result, titleLabel.Font ).Width;
			}

			return result;
		}

		private TabPage GetNecessaryTabPage( )
		{
			TabPage page;

			switch ( necessaryTab )
			{
				case OptionsForm.TabType.Proxy:
					page = proxyTabPage;
					break;
				case OptionsForm.TabType.Advanced:
					page = advancedTabPage;
					break;
				case OptionsForm.TabType.Accounts:
					page = accountsTabPage;
					break;
				case OptionsForm.TabType.Output:
					page = outputTabPage;
					break;
				case OptionsForm.TabType.Tags:
					// Tags falls back to the general page when tagsTabPage is not among the tab
					// control's pages; unknown values also fall back to general.
					page = tabControl.TabPages.Contains( tagsTabPage ) ? tagsTabPage : generalTabPage;
					break;
				case OptionsForm.TabType.Filename:
					page = filenameTabPage;
					break;
				case OptionsForm.TabType.Premium:
					page = premiumTabPage;
					break;
				case OptionsForm.TabType.General:
					page = generalTabPage;
					break;
				default:
					page = generalTabPage;
					break;
			}

			return page;
		}

		public void SetNecessaryTab( OptionsForm.TabType tab )
		{
			// Only stores the choice; GetNecessaryTabPage reads it later to pick the page.
			necessaryTab = tab;
		}

		public void SetFocusToProxyOptions( )
		{
		}

		#endregion
	}
}
