/*
 * Hosts a chain of wizard pages in a grid and switches between them with a slide, a fade or no
 * animation. Setting currentPage, directly or through moveNext and movePrev, runs
 * onCurrentPageChanged, which keeps the outgoing and incoming pages in the grid, starts their
 * animations, drops every other child and raises the page lifecycle calls. Animation completion
 * later removes every child except the current page. Page enter and leave calls are made only
 * while the control is visible, and visibility changes make them for the current page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Media.Animation;
using IXRIRIO.PureBaseTools;


namespace IXRIRIO.CommonWPFControls.Wizard
{
	public enum AnimationType
	{
		NONE,
		FADE,
		MOVE
	}

	/// <summary>
	/// Interaction logic for CWizardControl.xaml
	/// </summary>
	public partial class CWizardControl : UserControl
	{
		#region Events

		public event EventHandler finishedEvent;

		public event EventHandler cancelEvent;

		/// <summary>
		/// Raised by moveNext once every check has passed, just before the page switches;
		/// moveNextEvent follows after the switch.
		/// </summary>
		public event EventHandler previewMoveNextEvent;

		public event EventHandler moveNextEvent;

		public event EventHandler previewMovePrevEvent;

		public event EventHandler movePrevEvent;

		public event EventHandler currentPageChangedEvent;

		#endregion Events

		#region Fields

		/// <summary>
		/// Assigning this property is what moves the wizard, because its change callback runs the
		/// whole transition.
		/// </summary>
		public static readonly DependencyProperty currentPageProperty =
			DependencyProperty.Register("currentPage",
										typeof(CWizardBasePage),
										typeof(CWizardControl),
										new FrameworkPropertyMetadata(null,
																		FrameworkPropertyMetadataOptions.None,
																		new PropertyChangedCallback(currentPageChangedCallback)));

		public static readonly DependencyProperty animationTypeProperty =
			DependencyProperty.Register("animationType",
										typeof(AnimationType),
										typeof(CWizardControl),
										new FrameworkPropertyMetadata(AnimationType.MOVE,
																		FrameworkPropertyMetadataOptions.None));

		#endregion Fields

		#region Constructors

		public CWizardControl()
		{
			InitializeComponent();

			CWPFCommonLanguages.rm.translateControl(this);
			CWPFCommonLanguages.rm.languageChangedEvent += new EventHandler(rm_languageChangedEvent);

			// Never animated itself; each transition clones it and sets From and To on the clone,
			// so changing its Duration here changes every transition.
			animationPrototype = new DoubleAnimation()
			{
				Duration = new Duration(TimeSpan.FromSeconds(0.75))
			};

			//disable animations if the render tier offers no full hardware acceleration
			if (RenderCapability.Tier < 131072)
			{
				animationType = AnimationType.NONE;
			}

		}

		#endregion Constructors

		#region Methods

		private void rm_languageChangedEvent(object sender, EventArgs e)
		{
			// The retranslation is wrapped in a delegate and passed to
			// CWPFInvokeWrapper.beginInvoke for this control instead of running inside the
			// handler.
			MethodInvoker methodInvoker = new MethodInvoker(delegate
			{
				CWPFCommonLanguages.rm.translateControl(this);
			});

			CWPFInvokeWrapper invokeWrapper = new CWPFInvokeWrapper(this);
			invokeWrapper.beginInvoke(methodInvoker);
		}

		/// <summary>
		/// Occurs when an update has occurred to a DependencyProperty.
		/// </summary>
		private static void currentPageChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CWizardControl wizardControl = (CWizardControl) d;

			wizardControl.onCurrentPageChanged(e);
		}

		/// <summary>
		/// The prototype from which the page change animations are cloned
		/// </summary>
		public DoubleAnimation animationPrototype { get; set; }

		/// <summary>
		/// changes the page with an animation
		/// </summary>
		private void onCurrentPageChanged(DependencyPropertyChangedEventArgs e)
		{
			// Collects the pages this transition keeps; the loop further down removes every other
			// grid child, such as pages left over when a change arrives before an earlier
			// animation finished.
			HashSet<CWizardBasePage> pageWasSet = new HashSet<CWizardBasePage>();

			CWizardBasePage newPage = (CWizardBasePage) e.NewValue;
			CWizardBasePage oldPage = (CWizardBasePage) e.OldValue;

			// True when the incoming page names the outgoing one as its next page, meaning the
			// user went back; the slide directions are then mirrored.
			Boolean bInverseDirection = false;
			if (newPage != null)
			{
				bInverseDirection = (newPage.nextPage == oldPage);
			}

			AnimationType type = animationType;
			// The first page to be set appears without animation because there is nothing to
			// transition from.
			if (e.OldValue == null && e.NewValue != null)
			{
				type = AnimationType.NONE;
			}

			if (e.OldValue != null)
			{
				// The outgoing page may already have been removed by a completion handler, so it
				// is put back to be visible during its exit animation.
				if (!m_ctrlMainGrid.Children.Contains(oldPage))
				{
					m_ctrlMainGrid.Children.Add(oldPage);
				}

				switch (type)
				{
					case AnimationType.FADE:
						fadeOut(oldPage);
						break;
					case AnimationType.MOVE:
						moveOut(oldPage, bInverseDirection);
						break;
					// With no animation the cleanup runs at once; currentPage already holds the
					// new page, so every other child, the old page included, is removed before the
					// new page is added below.
					case AnimationType.NONE:
						inOutAnimation_Completed(this, EventArgs.Empty);
						break;
					default:
						throw new InvalidOperationException();
				}

				pageWasSet.Add(oldPage);

				// Matches UserControl_IsVisibleChanged, which already made the leave calls when
				// the control was hidden.
				if (IsVisible)
				{
					oldPage.onLeavePagePreviewEvent();
					oldPage.onLeavePageEvent();
				}

			}

			if (newPage != null)
			{
				if (!m_ctrlMainGrid.Children.Contains(newPage))
				{
					m_ctrlMainGrid.Children.Add(newPage);
				}

				switch (type)
				{
					case AnimationType.FADE:
						fadeIn(newPage);
						break;
					case AnimationType.MOVE:
						moveIn(newPage, bInverseDirection);
						break;
					case AnimationType.NONE:
						break;
					default:
						throw new InvalidOperationException();
				}

				pageWasSet.Add(newPage);
			}

			// Decrementing ii after RemoveAt keeps the index on the element that shifted into the
			// freed slot; with children [A, B, C] and A removed, B moves to index 0 and is checked
			// next.
			for (int ii = 0; ii < m_ctrlMainGrid.Children.Count; ii++)
			{
				if (!pageWasSet.Contains((CWizardBasePage) m_ctrlMainGrid.Children[ii]))
				{
					m_ctrlMainGrid.Children.RemoveAt(ii);
					ii--;
				}
			}

			// Bindings below this control then resolve against the current page.
			DataContext = currentPage;

			if (currentPageChangedEvent != null)
			{
				currentPageChangedEvent(this, EventArgs.Empty);
			}

			if (newPage != null && IsVisible)
			{
				newPage.onEnterPageEvent();
			}
		}

		private void moveIn(CWizardBasePage a_newPage, Boolean a_bInverseDirection)
		{
			// With a grid 600 wide, a forward move slides the new page from 600 to 0 while moveOut
			// slides the old one from 0 to -600; going back mirrors these to -600 to 0 and 0 to
			// 600.
			DoubleAnimation slideApply = animationPrototype.Clone();
			if (a_bInverseDirection)
			{
				slideApply.From = -m_ctrlMainGrid.ActualWidth;
				slideApply.To = 0;
			}
			else
			{
				slideApply.From = m_ctrlMainGrid.ActualWidth;
				slideApply.To = 0;
			}

			slideApply.Completed += new EventHandler(inOutAnimation_Completed);

			// A fresh transform per transition keeps an earlier offset from carrying over.
			TranslateTransform trans = new TranslateTransform();
			a_newPage.RenderTransform = trans;
			trans.BeginAnimation(TranslateTransform.XProperty, slideApply);
		}

		/// <summary>
		/// Registers no Completed handler; in a fade transition the old page is removed when
		/// fadeOut completes.
		/// </summary>
		private void fadeIn(CWizardBasePage a_newPage)
		{
			DoubleAnimation fadeApply = animationPrototype.Clone();
			fadeApply.From = 0;
			fadeApply.To = 1;

			a_newPage.BeginAnimation(UserControl.OpacityProperty, fadeApply);
		}

		private void moveOut(CWizardBasePage a_oldPage, Boolean a_bInverseDirection)
		{
			DoubleAnimation slideApply = animationPrototype.Clone();
			if (a_bInverseDirection)
			{
				slideApply.From = 0;
				slideApply.To = m_ctrlMainGrid.ActualWidth;
			}
			else
			{
				slideApply.From = 0;
				slideApply.To = -m_ctrlMainGrid.ActualWidth;
			}

			slideApply.Completed += new EventHandler(inOutAnimation_Completed);

			TranslateTransform trans = new TranslateTransform();
			a_oldPage.RenderTransform = trans;
			trans.BeginAnimation(TranslateTransform.XProperty, slideApply);
		}

		private void fadeOut(CWizardBasePage a_oldPage)
		{
			DoubleAnimation fadeApply = animationPrototype.Clone();
			fadeApply.From = 1;
			fadeApply.To = 0;
			fadeApply.Completed += new EventHandler(inOutAnimation_Completed);

			a_oldPage.BeginAnimation(UserControl.OpacityProperty, fadeApply);
		}

		/// <summary>
		/// Shared by both slides and by fadeOut, so in a slide it runs twice; the second pass finds
		/// only the current page and removes nothing.
		/// </summary>
		private void inOutAnimation_Completed(object sender, EventArgs e)
		{
			for (int ii = 0; ii < m_ctrlMainGrid.Children.Count; ii++)
			{
				if ((CWizardBasePage) m_ctrlMainGrid.Children[ii] != currentPage)
				{
					m_ctrlMainGrid.Children.RemoveAt(ii);
					ii--;
				}
			}
		}

		#endregion Methods

		#region Properties

		public CWizardBasePage currentPage
		{
			get
			{
				return (CWizardBasePage) GetValue(currentPageProperty);
			}
			set
			{
				SetValue(currentPageProperty, value);
			}
		}

		/// <summary>
		/// gets or sets which animation is used when the current page is changed
		/// </summary>
		public AnimationType animationType
		{
			get
			{
				return (AnimationType) GetValue(animationTypeProperty);
			}
			set
			{
				SetValue(animationTypeProperty, value);
			}
		}

		#endregion Properties

		private void m_ctrlNextButton_Click(object sender, RoutedEventArgs e)
		{
			moveNext();
		}

		private void m_ctrlPrevButton_Click(object sender, RoutedEventArgs e)
		{
			movePrev();
		}

		private void m_ctrlFinishButton_Click(object sender, RoutedEventArgs e)
		{
			if (finishedEvent != null)
			{
				finishedEvent(this, e);
			}
		}

		private void m_ctrlCancelButton_Click(object sender, RoutedEventArgs e)
		{
			if (cancelEvent != null)
			{
				cancelEvent(this, e);
			}
		}

		/// <summary>
		/// Returns false and leaves the page unchanged when there is no page, no next page, or the
		/// page refuses; otherwise it switches and returns true.
		/// </summary>
		public Boolean moveNext()
		{
			if (currentPage == null)
			{
				return false;
			}

			if (currentPage.nextPage == null)
			{
				return false;
			}

			if (!currentPage.allowMoveNext)
			{
				return false;
			}

			// The page's preview handler may change nextPage or allowMoveNext, so both are checked
			// again afterwards. When the control is visible, the switch below makes
			// onCurrentPageChanged call onLeavePagePreviewEvent a second time, followed by
			// onLeavePageEvent.
			currentPage.onLeavePagePreviewEvent();

			if (currentPage.nextPage == null)
			{
				return false;
			}

			if (!currentPage.allowMoveNext)
			{
				return false;
			}

			if (previewMoveNextEvent != null)
			{
				previewMoveNextEvent(this, EventArgs.Empty);
			}

			// The transition runs synchronously through the property callback, so currentPage
			// already holds the next page when moveNextEvent fires.
			currentPage = currentPage.nextPage;

			if (moveNextEvent != null)
			{
				moveNextEvent(this, EventArgs.Empty);
			}

			return true;
		}

		/// <summary>
		/// Mirrors moveNext using prevPage and allowMovePrev, with the same recheck after the
		/// preview call.
		/// </summary>
		public Boolean movePrev()
		{
			if (currentPage == null)
			{
				return false;
			}

			if (currentPage.prevPage == null)
			{
				return false;
			}

			if (!currentPage.allowMovePrev)
			{
				return false;
			}

			currentPage.onLeavePagePreviewEvent();

			if (currentPage.prevPage == null)
			{
				return false;
			}

			if (!currentPage.allowMovePrev)
			{
				return false;
			}

			if (previewMovePrevEvent != null)
			{
				previewMovePrevEvent(this, EventArgs.Empty);
			}

			currentPage = currentPage.prevPage;

			if (movePrevEvent != null)
			{
				movePrevEvent(this, EventArgs.Empty);
			}

			return true;
		}

		/// <summary>
		/// Showing the control counts as entering the current page and hiding it as leaving, so a
		/// page gets matching enter and leave calls whether the wizard is hidden or moves on.
		/// </summary>
		private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (IsVisible)
			{
				if (currentPage != null)
				{
					currentPage.onEnterPageEvent();
				}
			}
			else
			{
				if (currentPage != null)
				{
					currentPage.onLeavePagePreviewEvent();
					currentPage.onLeavePageEvent();
				}
			}

		}
	}
}
