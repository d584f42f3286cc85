/*
 * Shows a row of tri-state bit field items (each `isSet` is true, false or null) in a ListView and
 * lets the user toggle them by clicking, by dragging across items, or by holding Space while
 * moving focus. A press or Space picks one target state from the first item touched and stores it
 * in the shared `m_bCurrentBitFieldState`; every later item reached during the same gesture is set
 * to that state. Each single change first raises the bubbling `BeforeBitFieldItemStateChange`
 * routed event with the proposed state list, and a handler that marks it Handled cancels that
 * change and stops drag painting until the gesture is reset. Highlight and hover feedback go out
 * through `HighlightedIndexChanged` and the items' `isSetHovered` flag, which previews the state a
 * click would apply.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;




namespace IXRIRIO.CommonWPFControls
{
    public partial class CBitFieldControl : UserControl
    {
        // Events

        public event BeforeBitFieldItemStateChangeEventHandler BeforeBitFieldItemStateChange
        {
            // Handlers are stored through the routed event system, so this event bubbles and can
            // also be handled by ancestors of the control.
            add { AddHandler( BeforeBitFieldItemStateChangeEvent, value ); }
            remove { RemoveHandler( BeforeBitFieldItemStateChangeEvent, value ); }
        }

        public event EventHandler BitFieldItemStateChanged;

        public event EventHandler BitFieldItemHover;

        public event HighlightedIndexChangedEventHandler HighlightedIndexChanged;



        // Static Read Only Properties

        public static readonly Brush DEFAULT_BIT_FIELD_ITEM_IS_NOT_SET_BRUSH = new LinearGradientBrush
        {
            StartPoint = new Point( 0, 0 ),
            EndPoint = new Point( 0, 1 ),
            GradientStops = new GradientStopCollection
            {
                new GradientStop( Colors.LightBlue, 0 ),
                new GradientStop( Colors.White, 0.2 ),
                new GradientStop( Colors.LightBlue, 1 )
            }
        };


        /// <summary>
        /// Same vertical gradient as the not-set brush, but the lighter middle stop sits at 0.8
        /// instead of 0.2, which moves the highlight toward the bottom for the hover look. The set
        /// and undefined pairs follow the same pattern.
        /// </summary>
        public static readonly Brush DEFAULT_BIT_FIELD_ITEM_IS_NOT_SET_HOVER_BRUSH = new LinearGradientBrush
        {
            StartPoint = new Point( 0, 0 ),
            EndPoint = new Point( 0, 1 ),
            GradientStops = new GradientStopCollection
            {
                new GradientStop( Colors.LightBlue, 0 ),
                new GradientStop( Colors.White, 0.8 ),
                new GradientStop( Colors.LightBlue, 1 )
            }
        };


        public static readonly Brush DEFAULT_BIT_FIELD_ITEM_IS_SET_BRUSH = new LinearGradientBrush
        {
            StartPoint = new Point( 0, 0 ),
            EndPoint = new Point( 0, 1 ),
            GradientStops = new GradientStopCollection
            {
                new GradientStop( Colors.Blue, 0 ),
                new GradientStop( Colors.LightBlue, 0.2 ),
                new GradientStop( Colors.Blue, 1 )
            }
        };


        public static readonly Brush DEFAULT_BIT_FIELD_ITEM_IS_SET_HOVER_BRUSH = new LinearGradientBrush
        {
            StartPoint = new Point( 0, 0 ),
            EndPoint = new Point( 0, 1 ),
            GradientStops = new GradientStopCollection
            {
                new GradientStop( Colors.Blue, 0 ),
                new GradientStop( Colors.LightBlue, 0.8 ),
                new GradientStop( Colors.Blue, 1 )
            }
        };


        public static readonly Brush DEFAULT_BIT_FIELD_ITEM_IS_UNDEFINED_BRUSH = new LinearGradientBrush
        {
            StartPoint = new Point( 0, 0 ),
            EndPoint = new Point( 0, 1 ),
            GradientStops = new GradientStopCollection
            {
                new GradientStop( Colors.Gray, 0 ),
                new GradientStop( Colors.White, 0.2 ),
                new GradientStop( Colors.Gray, 1 )
            }
        };


        public static readonly Brush DEFAULT_BIT_FIELD_ITEM_IS_UNDEFINED_HOVER_BRUSH = new LinearGradientBrush
        {
            StartPoint = new Point( 0, 0 ),
            EndPoint = new Point( 0, 1 ),
            GradientStops = new GradientStopCollection
            {
                new GradientStop( Colors.Gray, 0 ),
                new GradientStop( Colors.White, 0.8 ),
                new GradientStop( Colors.Gray, 1 )
            }
        };


        /// <summary>
        /// Bubbling routed event raised by changeBitFieldState before any item changes; setting
        /// Handled on its args vetoes the change.
        /// </summary>
        public static readonly RoutedEvent BeforeBitFieldItemStateChangeEvent = EventManager.RegisterRoutedEvent
            (
                "BeforeBitFieldItemStateChange",
                RoutingStrategy.Bubble,
                typeof( BeforeBitFieldItemStateChangeEventHandler ),
                typeof( CBitFieldControl )
            );


        /// <summary>
        /// Target state of the gesture in progress, or null when no click, drag or Space press is
        /// active. Because the field is static, all instances of the control read and write the
        /// same value.
        /// </summary>
        private static Nullable<bool> m_bCurrentBitFieldState = null;


        public static readonly DependencyProperty bitFieldItemBorderBrushProperty =
            DependencyProperty.Register( "bitFieldItemBorderBrush", typeof( Brush ), typeof( CBitFieldControl ),
                new FrameworkPropertyMetadata( SystemColors.WindowTextBrush ) );


        public static readonly DependencyProperty bitFieldItemBorderThicknessProperty =
            DependencyProperty.Register( "bitFieldItemBorderThickness", typeof( Thickness ), typeof( CBitFieldControl ),
                new FrameworkPropertyMetadata( new Thickness( 1 ) ) );


        /// <summary>
        /// NaN by default; it gets a value only through onBitFieldItemWidthChanged.
        /// </summary>
        public static readonly DependencyProperty bitFieldItemHeightProperty =
            DependencyProperty.Register( "bitFieldItemHeight", typeof( double ), typeof( CBitFieldControl ),
                new FrameworkPropertyMetadata( double.NaN ) );


        public static readonly DependencyProperty bitFieldItemIsNotSetBrushProperty =
            DependencyProperty.Register( "bitFieldItemIsNotSetBrush", typeof( Brush ), typeof( CBitFieldControl ),
                new FrameworkPropertyMetadata( DEFAULT_BIT_FIELD_ITEM_IS_NOT_SET_BRUSH ) );


        public static readonly DependencyProperty bitFieldItemIsNotSetHoverBrushProperty =
            DependencyProperty.Register( "bitFieldItemIsNotSetHoverBrush", typeof( Brush ), typeof( CBitFieldControl ),
                new FrameworkPropertyMetadata( DEFAULT_BIT_FIELD_ITEM_IS_NOT_SET_HOVER_BRUSH ) );


        public static readonly DependencyProperty bitFieldItemIsSetBrushProperty =
            DependencyProperty.Register( "bitFieldItemIsSetBrush", typeof( Brush ), typeof( CBitFieldControl ),
                new FrameworkPropertyMetadata( DEFAULT_BIT_FIELD_ITEM_IS_SET_BRUSH ) );


        public static readonly DependencyProperty bitFieldItemIsSetHoverBrushProperty =
            DependencyProperty.Register( "bitFieldItemIsSetHoverBrush", typeof( Brush ), typeof( CBitFieldControl ),
                new FrameworkPropertyMetadata( DEFAULT_BIT_FIELD_ITEM_IS_SET_HOVER_BRUSH ) );


        public static readonly DependencyProperty bitFieldItemIsUndefinedBrushProperty =
            DependencyProperty.Register( "bitFieldItemIsUndefinedBrush", typeof( Brush ), typeof( CBitFieldControl ),
                new FrameworkPropertyMetadata( DEFAULT_BIT_FIELD_ITEM_IS_UNDEFINED_BRUSH ) );


        public static readonly DependencyProperty bitFieldItemIsUndefinedBrushHoverProperty =
            DependencyProperty.Register( "bitFieldItemIsUndefinedHoverBrush", typeof( Brush ), typeof( CBitFieldControl ),
                new FrameworkPropertyMetadata( DEFAULT_BIT_FIELD_ITEM_IS_UNDEFINED_HOVER_BRUSH ) );


        /// <summary>
        /// Width changes run onBitFieldItemWidthChanged, which can derive the item height from the
        /// width.
        /// </summary>
        public static readonly DependencyProperty bitFieldItemWidthProperty =
            DependencyProperty.Register( "bitFieldItemWidth", typeof( double ), typeof( CBitFieldControl ),
                new FrameworkPropertyMetadata( double.NaN, onBitFieldItemWidthChanged ) );



        // Read and Write Properties

        public Brush bitFieldItemBorderBrush
        {
            get { return (Brush)GetValue( bitFieldItemBorderBrushProperty ); }
            set { SetValue( bitFieldItemBorderBrushProperty, value ); }
        }


        public Thickness bitFieldItemBorderThickness
        {
            get { return (Thickness)GetValue( bitFieldItemBorderThicknessProperty ); }
            set { SetValue( bitFieldItemBorderThicknessProperty, value ); }
        }


        public double bitFieldItemHeight
        {
            get { return (double)GetValue( bitFieldItemHeightProperty ); }
            // Private setter: outside code changes the height only indirectly, through
            // bitFieldItemWidth and isBitFieldItemTwiceHighThanWideEnabled.
            private set { SetValue( bitFieldItemHeightProperty, value ); }
        }


        public Brush bitFieldItemIsNotSetBrush
        {
            get { return (Brush)GetValue( bitFieldItemIsNotSetBrushProperty ); }
            set { SetValue( bitFieldItemIsNotSetBrushProperty, value ); }
        }


        public Brush bitFieldItemIsNotSetHoverBrush
        {
            get { return (Brush)GetValue( bitFieldItemIsNotSetHoverBrushProperty ); }
            set { SetValue( bitFieldItemIsNotSetHoverBrushProperty, value ); }
        }


        public Brush bitFieldItemIsSetBrush
        {
            get { return (Brush)GetValue( bitFieldItemIsSetBrushProperty ); }
            set { SetValue( bitFieldItemIsSetBrushProperty, value ); }
        }


        public Brush bitFieldItemIsSetHoverBrush
        {
            get { return (Brush)GetValue( bitFieldItemIsSetHoverBrushProperty ); }
            set { SetValue( bitFieldItemIsSetHoverBrushProperty, value ); }
        }


        public Brush bitFieldItemIsUndefinedBrush
        {
            get { return (Brush)GetValue( bitFieldItemIsUndefinedBrushProperty ); }
            set { SetValue( bitFieldItemIsUndefinedBrushProperty, value ); }
        }


        public Brush bitFieldItemIsUndefinedHoverBrush
        {
            get { return (Brush)GetValue( bitFieldItemIsUndefinedBrushHoverProperty ); }
            set { SetValue( bitFieldItemIsUndefinedBrushHoverProperty, value ); }
        }


        public IList<CBitFieldItem> bitFieldItems
        {
            // Returns the live observable collection bound to the ListView, so items added or
            // removed here appear in the control.
            get { return m_bitFieldItemsList; }
        }


        public IList<Nullable<bool>> bitFieldItemStates
        {
            get
            {
                // The getter builds a new list on each call, one entry per item in list order, so
                // changing the returned list does not affect the items.
                List<Nullable<bool>> bitFieldStates = new List<Nullable<bool>>( m_bitFieldItemsList.Count );

                foreach ( CBitFieldItem bitFieldItem in m_bitFieldItemsList )
                {
                    bitFieldStates.Add( bitFieldItem.isSet );
                }

                return bitFieldStates;
            }
            set
            {
                // The setter needs exactly one state per item and throws ArgumentException
                // otherwise; a null list throws on its Count access. States are written straight
                // to isSet, so no before or after state-change event is raised.
                if ( value.Count != m_bitFieldItemsList.Count )
                {
                    throw new ArgumentException(
                        @"The number of states does not fit to the number of bit field items!" );
                }
                for ( int i = 0; i < value.Count; ++i )
                {
                    m_bitFieldItemsList[i].isSet = value[i];
                }
            }
        }


        public double bitFieldItemWidth
        {
            get { return (double)GetValue( bitFieldItemWidthProperty ); }
            set { SetValue( bitFieldItemWidthProperty, value ); }
        }


        public int highlightedIndex
        {
            get { return m_nHighlightedBitFieldItemIndex; }
            set
            {
                CBitFieldItem oldCBitFieldItem;
                CBitFieldItem newCBitFieldItem;

                // -1 means no item is highlighted. The previous item loses its highlight, and its
                // preview is reset to its real state.
                if ( highlightedIndex > -1 )
                {
                    oldCBitFieldItem = m_bitFieldItemsList[highlightedIndex];
                    oldCBitFieldItem.isHighlighted = false;
                    oldCBitFieldItem.isSetHovered = oldCBitFieldItem.isSet;
                }

                // Any value other than -1 must be a valid index, or the collection indexer throws.
                // This setter does not raise HighlightedIndexChanged.
                if ( value > -1 )
                {
                    newCBitFieldItem = m_bitFieldItemsList[value];
                    newCBitFieldItem.isHighlighted = true;
                    updateIsSetHoveredState( newCBitFieldItem );
                }

                m_nHighlightedBitFieldItemIndex = value;
            }
        }


        /// <summary>
        /// Read only when the width changes, so it has to be set before bitFieldItemWidth changes
        /// to have any effect.
        /// </summary>
        public bool isBitFieldItemTwiceHighThanWideEnabled { get; set; }




        // Constructors

        public CBitFieldControl()
        {
            // InitializeComponent has to run first, because it creates m_ctrlBitFieldListView.
            InitializeComponent();
            m_ctrlBitFieldListView.ItemsSource = m_bitFieldItemsList;
        }



        // Events handling

        private void ListViewItem_GotFocus( object a_sender, RoutedEventArgs a_routedEventArgs )
        {
            // Each ListViewItem carries its CBitFieldItem in Tag; every handler below gets the
            // item this way.
            CBitFieldItem item = (CBitFieldItem)( (ListViewItem)a_sender ).Tag;

            // If Space is still held when focus moves to another item, for example by arrow keys,
            // that item gets the gesture's state. Only items that differ are changed, so no extra
            // before-events are raised.
            if ( ( Keyboard.GetKeyStates( Key.Space ) & KeyStates.Down ) == KeyStates.Down )
            {
                if ( item.isSet != m_bCurrentBitFieldState )
                {
                    changeBitFieldState( item );
                }
            }

            handleHighlightedListViewItem( item );
        }


        private void ListViewItem_KeyDown( object a_sender, KeyEventArgs a_keyEventArgs )
        {
            // Only the first Space KeyDown of a press starts a gesture. Key repeats find
            // m_bCurrentBitFieldState already set and are ignored.
            if ( a_keyEventArgs.Key == Key.Space
                &&
                !m_bCurrentBitFieldState.HasValue
                )
            {
                CBitFieldItem item = (CBitFieldItem)( (ListViewItem)a_sender ).Tag;

                // Target state is the toggle of the focused item: true becomes false, false
                // becomes true, and an undefined (null) item becomes true.
                m_bCurrentBitFieldState = item.isSet.HasValue ? ( item.isSet.HasValue ? !item.isSet : null ) : true;

                changeBitFieldState( item );
            }
        }


        private void ListViewItem_KeyUp( object a_sender, KeyEventArgs a_keyEventArgs )
        {
            // Ends the Space gesture only when Space is really released. The preview and highlight
            // are then refreshed, because the cleared state changes what a click would do.
            if ( ( Keyboard.GetKeyStates( Key.Space ) & KeyStates.Down ) != KeyStates.Down )
            {
                m_bCurrentBitFieldState = null;
                CBitFieldItem item = (CBitFieldItem)( (ListViewItem)a_sender ).Tag;

                updateIsSetHoveredState( item );

                handleHighlightedListViewItem( item );
            }
        }


        private void ListViewItem_LostFocus( object a_sender, RoutedEventArgs a_routedEventArgs )
        {
            // Focus leaving an item reports index -1, meaning no highlight.
            if ( HighlightedIndexChanged != null )
            {
                HighlightedIndexChanged( this, new CHighlightedIndexChangedEventArgs( -1 ) );
            }
        }


        private void ListViewItem_MouseEnter( object a_sender, MouseEventArgs a_mouseEventArgs )
        {
            // Raised on every mouse entry, before the highlight and preview are updated.
            if ( BitFieldItemHover != null )
            {
                BitFieldItemHover( this, EventArgs.Empty );
            }

            CBitFieldItem item = (CBitFieldItem)( (ListViewItem)a_sender ).Tag;
            handleHighlightedListViewItem( item );

            // Outside a gesture this previews the toggled state; during a drag it shows the drag
            // state.
            updateIsSetHoveredState( item );
        }


        private void ListViewItem_MouseLeave( object a_sender, MouseEventArgs a_mouseEventArgs )
        {
            if ( HighlightedIndexChanged != null )
            {
                HighlightedIndexChanged( this, new CHighlightedIndexChangedEventArgs( -1 ) );
            }
        }


        private void m_ctrlBitFieldControl_Loaded( object a_sender, RoutedEventArgs a_routedEventArgs )
        {
            // Only an unset (NaN) width is derived. For example, an ActualHeight of 50 gives (50 -
            // 10) / 2 = 20, and with the twice-high flag the height becomes 40.
            if ( double.IsNaN( bitFieldItemWidth ) )
            {
                bitFieldItemWidth = ( m_ctrlBitFieldListView.ActualHeight - 10 ) / 2;
            }
        }


        private void m_ctrlBitFieldControl_MouseLeave( object a_sender, MouseEventArgs a_mouseEventArgs )
        {
            // Leaving the whole control ends any drag, so re-entering with the button held does
            // not continue painting.
            resetAutomaticStateChangeVariables();
        }


        private void m_ctrlBitFieldListView_PreviewMouseDown( object a_sender, MouseButtonEventArgs a_mouseEventArgs )
        {
            // Only the left button starts a drag; the check reads the global mouse state, not the
            // button in the event args.
            if ( Mouse.LeftButton != MouseButtonState.Pressed )
            {
                return;
            }

            // Remembers the item where the drag started. PreviewMouseMove uses it as the anchor
            // for range painting, and it is moved forward as the drag goes on.
            m_ctrlCurrentItemOnMouseEnter =
                getBitFieldItemAtPosition( a_mouseEventArgs.GetPosition( this ) );

            if ( m_ctrlCurrentItemOnMouseEnter == null )
            {
                return;
            }

            // Same toggle rule as the Space key: the pressed item's flipped state, or true for an
            // undefined item, becomes the state the whole drag applies.
            m_bCurrentBitFieldState =
                m_ctrlCurrentItemOnMouseEnter.isSet.HasValue ?
                ( m_ctrlCurrentItemOnMouseEnter.isSet.HasValue ? !m_ctrlCurrentItemOnMouseEnter.isSet : null )
                : true;

            changeBitFieldState( m_ctrlCurrentItemOnMouseEnter );
        }


        private void m_ctrlBitFieldListView_PreviewMouseUp( object a_sender, MouseButtonEventArgs a_mouseEventArgs )
        {
            // Releasing the button ends the drag before the preview is recomputed, so the hover
            // shows the next click's toggle and not the finished drag's state.
            resetAutomaticStateChangeVariables();

            CBitFieldItem currentListViewItem =
                getBitFieldItemAtPosition( a_mouseEventArgs.GetPosition( this ) );

            if ( currentListViewItem == null )
            {
                return;
            }

            updateIsSetHoveredState( currentListViewItem );

            handleHighlightedListViewItem( currentListViewItem );
        }


        private void m_ctrlBitFieldListView_PreviewMouseMove( object a_sender, MouseEventArgs a_mouseEventArgs )
        {
            if ( Mouse.LeftButton == MouseButtonState.Pressed
                &&
                m_ctrlCurrentItemOnMouseEnter != null
                )
            {
                // A veto in changeBitFieldState turns this flag off, so after a refusal the rest
                // of the drag changes nothing until a reset.
                if ( !m_bBitFieldStateChangeEnabled )
                {
                    return;
                }

                CBitFieldItem currentListViewItem =
                    getBitFieldItemAtPosition( a_mouseEventArgs.GetPosition( this ) );

                // Moves within the anchor item, or over space between items, change nothing and
                // keep the anchor.
                if ( currentListViewItem == null
                    ||
                    currentListViewItem == m_ctrlCurrentItemOnMouseEnter
                    )
                {
                    return;
                }

                // If the hovered item already has the drag state, nothing is painted and the
                // anchor stays where it is.
                if ( m_bCurrentBitFieldState == currentListViewItem.isSet )
                {
                    return;
                }

                // Fast moves can skip items between two PreviewMouseMove events, so the whole
                // inclusive range between the anchor and the current item is painted. For example,
                // anchor 2 and current 5 walk indexes 2 through 5.
                int previousListViewItemIndex = m_bitFieldItemsList.IndexOf( m_ctrlCurrentItemOnMouseEnter );
                int currentListViewItemIndex = m_bitFieldItemsList.IndexOf( currentListViewItem );

                int minIndex = previousListViewItemIndex <= currentListViewItemIndex
                    ? previousListViewItemIndex : currentListViewItemIndex;
                int maxIndex = previousListViewItemIndex > currentListViewItemIndex
                    ? previousListViewItemIndex : currentListViewItemIndex;

                if ( minIndex != maxIndex )
                {
                    // Change changing bit fields
                    for ( int i = minIndex; i <= maxIndex; ++i )
                    {
                        // Only items that differ are changed, and each goes through
                        // changeBitFieldState with its own before-event. A veto on one item still
                        // lets the remaining items in the range be tried in this loop.
                        if ( m_bitFieldItemsList[i].isSet != m_bCurrentBitFieldState )
                        {
                            changeBitFieldState( m_bitFieldItemsList[i] );
                        }
                    }
                }

                // The current item becomes the new anchor, so the next move paints only from here.
                m_ctrlCurrentItemOnMouseEnter = currentListViewItem;
            }
        }



        // Event helpers

        private static void onBitFieldItemWidthChanged( DependencyObject a_dependencyObject,
            DependencyPropertyChangedEventArgs a_dependencyPropertyChangedEventArgs )
        {
            CBitFieldControl bitFieldControl = (CBitFieldControl)a_dependencyObject;

            // With the flag on, the height is kept at twice the width, for example width 20 gives
            // height 40. With it off, the height keeps its last value.
            if ( bitFieldControl.isBitFieldItemTwiceHighThanWideEnabled )
            {
                bitFieldControl.bitFieldItemHeight = bitFieldControl.bitFieldItemWidth * 2;
            }
        }



        // Methods

        private void changeBitFieldState( CBitFieldItem a_item )
        {
            // Builds the full list of states as they would be after the change, so before-event
            // handlers can judge the result as a whole and not just one item.
            List<Nullable<bool>> potentialStates = new List<Nullable<bool>>( bitFieldItemStates.Count );

            foreach ( CBitFieldItem item in m_bitFieldItemsList )
            {
                if ( item == a_item )
                {
                    // During a gesture the target item gets the gesture state. Otherwise it gets
                    // the toggle: true to false, false to true, null to true.
                    potentialStates.Add( m_bCurrentBitFieldState.HasValue
                        ? m_bCurrentBitFieldState
                        : ( a_item.isSet.HasValue ? !a_item.isSet : true ) );
                }
                else
                {
                    potentialStates.Add( item.isSet );
                }
            }

            CBeforeBitFieldItemStateChangeEventArgs args =
                new CBeforeBitFieldItemStateChangeEventArgs( BeforeBitFieldItemStateChangeEvent, potentialStates );
            RaiseEvent( args );

            // A handler that sets Handled cancels this change and also disables drag painting
            // until resetAutomaticStateChangeVariables runs. BitFieldItemStateChanged is not
            // raised.
            if ( args.Handled )
            {
                m_bBitFieldStateChangeEnabled = false;

                return;
            }

            if ( !m_bCurrentBitFieldState.HasValue )
            {
                // Without a gesture state, the item is toggled by the same rule used for the
                // proposed state, so the applied value matches what the handlers saw.
                a_item.isSet = a_item.isSet.HasValue ? ( a_item.isSet.HasValue ? !a_item.isSet : null ) : true;
            }
            else
            {
                a_item.isSet = m_bCurrentBitFieldState;
            }

            // Raised after each single item change, so a drag over several items raises it once
            // per changed item.
            if ( BitFieldItemStateChanged != null )
            {
                BitFieldItemStateChanged( this, EventArgs.Empty );
            }
        }


        private void handleHighlightedListViewItem( CBitFieldItem a_bitFieldItem )
        {
            if ( HighlightedIndexChanged != null )
            {
                // IndexOf returns -1 when the item is not in the list, which listeners receive the
                // same way as "no highlight".
                HighlightedIndexChanged( this, 
                    new CHighlightedIndexChangedEventArgs( m_bitFieldItemsList.IndexOf( a_bitFieldItem ) ) );
            }
        }


        private CBitFieldItem getBitFieldItemAtPosition( Point a_currentPosition )
        {
            // The position must be relative to this control, which is the root of the hit test. A
            // miss returns null.
            HitTestResult hittestResult = VisualTreeHelper.HitTest( this, a_currentPosition );

            if ( hittestResult == null )
            {
                return null;
            }

            DependencyObject dependencyObject = hittestResult.VisualHit;

            // Walks up from the hit visual, such as a border or text inside the item template,
            // until it reaches the enclosing ListViewItem or the root.
            while ( VisualTreeHelper.GetParent( dependencyObject ) != null
                &&
                !( dependencyObject is ListViewItem ) )
            {
                dependencyObject = VisualTreeHelper.GetParent( dependencyObject );
            }

            // Null when the point lies over the control but outside any list item, for example
            // over padding or the scroll area.
            ListViewItem currentListViewItem = dependencyObject as ListViewItem;

            if ( currentListViewItem == null )
            {
                return null;
            }

            return (CBitFieldItem)currentListViewItem.Tag;
        }


        private void resetAutomaticStateChangeVariables()
        {
            // Brings all three pieces of gesture state back to idle: painting enabled again, no
            // target state, no anchor item.
            m_bBitFieldStateChangeEnabled = true;
            m_bCurrentBitFieldState = null;
            m_ctrlCurrentItemOnMouseEnter = null;
        }


        private void updateIsSetHoveredState( CBitFieldItem a_item )
        {
            // Sets isSetHovered to the state the next click would apply: the toggled state when
            // idle, or the running gesture's state while one is active.
            if ( !m_bCurrentBitFieldState.HasValue )
            {
                a_item.isSetHovered = a_item.isSet.HasValue ?
                    ( a_item.isSet.HasValue ? !a_item.isSet : null )
                    : true;
            }
            else
            {
                a_item.isSetHovered = m_bCurrentBitFieldState;
            }
        }



        // Private variables

        private bool m_bBitFieldStateChangeEnabled = true;
        /// <summary>
        /// Bound as ItemsSource in the constructor; drag painting relies on its order to find index
        /// ranges.
        /// </summary>
        private ObservableCollection<CBitFieldItem> m_bitFieldItemsList = new ObservableCollection<CBitFieldItem>();
        private CBitFieldItem m_ctrlCurrentItemOnMouseEnter;
        /// <summary>
        /// -1 means no item is highlighted; only the highlightedIndex setter changes it.
        /// </summary>
        private int m_nHighlightedBitFieldItemIndex = -1;
    }
}
