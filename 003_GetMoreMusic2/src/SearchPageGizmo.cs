/*
 * Drives a type-ahead artist search. Each key from the keyboard gizmo edits the search text, and
 * from two characters on, the page keeps a stack of dictionary match lists, one per typed
 * character, each narrowed from the previous one. ShowResults displays the newest list, and that
 * list's state changes update the match text and append an explicit search item. The page switches
 * between keyboard mode and listing mode, which decides where button events go. Apparate and
 * Disapparate attach and detach the key handler.
 */
namespace GetMoreMusic2
{
	using System.Collections;

	using ZAP.Core;
	using ZAP.Dictionary;
	using Products.Gizmos;
	using ZAP.Gizmos;
	using Valrolio.Gizmos;

	public class SearchPageGizmo : ValrolioDataListPageGizmo
	{
		public KeyboardGizmo Keys;
		public TextBoxGizmo SearchText;
		public TextGizmo TipText;
		public TextGizmo MatchText;
		public TextGizmo HelpText;

		private ZDictionary dict;
		private IZDataList matchList;
        private IZDataState matchState;
		/// <summary>
		/// Stack of ZDictionaryList results: entry 0 is the dictionary match for the first two
		/// characters, and each later entry narrows the one before it by one more character.
		/// </summary>
		private ArrayList matches;
		private bool listing;

		private ZDataStateDelegate myStateDelegate;
		private KeyboardGizmo.KeyDelegate myKeyDelegate;

		public SearchPageGizmo()
		{
			matches = new ArrayList();
			dict = new ZDictionary( "artists", 
									"asset:/Valrolio.GetMoreMusic/artists.dict" );
			myStateDelegate = new ZDataStateDelegate( HandleState );
		}

		public override void Apparate()
		{
			myKeyDelegate = new KeyboardGizmo.KeyDelegate( HandleKey );
			Keys.OnKey += myKeyDelegate;
		}

		public override void Disapparate()
		{
			if ( null != myKeyDelegate )
			{
				Keys.OnKey -= myKeyDelegate;
				myKeyDelegate = null;
			}
		}

		public void SetListing( bool listing )
		{
			// Acts only on a change. In listing mode the list holds the selection and the tip
			// invites editing the search; otherwise the keyboard holds it.
			if ( this.listing != listing )
			{
				this.listing = listing;
				Keys.ShowSelection = !listing;
				List.ShowSelection = listing;
				if ( listing )
				{
					TipText.Text = GetMoreMusicStrings.EditSearchText;
				}
				else
				{
					TipText.Text = GetMoreMusicStrings.BrowseListText;
				}
			}
		}

		public override bool HandleUIEvent(ZUIEvent e)
		{
			ZButtonEvent button = e as ZButtonEvent;
			if ( listing )
			{
				if ( button != null && button.Button == ZButton.Back )
				{
					SetListing( false );
					return true;
				}
				else
				{
					return List.HandleUIEvent( e );
				}
			}
			else
			{
				// In keyboard mode, Back pops the page only when the text is empty; every other
				// event goes to the keyboard.
				if ( button != null && button.Button == ZButton.Back 
								&& SearchText.Text.Length == 0 )
				{
					PageStack.Pop();
					return true;
				}
				else
				{
					return Keys.HandleUIEvent( e );
				}
			}
		}

		private void HandleKey( char key )
		{
			string text = SearchText.Text.ToString();
			switch ( key )
			{
			// Backspace drops the newest narrowing. When the stack empties with two or more
			// characters left, as after PrimeResults, the shortened text is re-primed.
			case '\b':
				if ( text.Length > 0 )
				{
					text = text.Substring( 0, text.Length - 1 );
					if ( matches.Count > 0 )
					{
						matches.RemoveAt( matches.Count - 1 );
					}
					// If the stack empties while two or more characters remain, PrimeResults
					// rebuilds it so ShowResults has a list to show.
					if ( matches.Count == 0 && text.Length >= 2 )
					{
						SearchText.Text = text;
						PrimeResults();
					}
				}
				break;
			case '\n':
			case (char)127:
				// Enter switches to the list only from two characters, and it returns early,
				// leaving the text, model and results untouched.
				if ( text.Length >= 2 )
				{
					SetListing( true );
				}
				return;
			default:
				text = text + key;
				// Typing 'b', 'e', 'c' adds Match("be") at two characters, then Narrow("bec") on
				// top of it; a single character adds nothing to the stack.
				if ( text.Length == 2 )
				{
					matches.Add( dict.Match( text ) );
				}
				else if ( text.Length > 2 )
				{
					ZDictionaryList narrow = (ZDictionaryList)matches[matches.Count -1];
					matches.Add( narrow.Narrow( text ) );
				}
				break;
			}
			// Detaches from the old match list before the model is cleared, so its later state
			// changes no longer reach HandleState.
			if ( matchState != null )
			{
				matchState.OnStateChange -= myStateDelegate;
				matchState = null;
			}
			List.Model = null;
			SearchText.Text = text;
			ShowResults( text.Length >= 2 );
		}

		private void HandleState( IZDataState data, ZDataStatus status )
		{
			switch ( status )
			{
			case ZDataStatus.Error:
			case ZDataStatus.Expired:
				MatchText.Text = GetMoreMusicStrings.Error;
				break;
			case ZDataStatus.Loading:
				MatchText.Text = GetMoreMusicStrings.Searching;
				break;
			case ZDataStatus.Ready:
				// With three matches or fewer, including none, the page switches to the list
				// automatically; four or more keep the keyboard active.
				int count = matchList.Count;
				if ( count == 0 )
				{
					MatchText.Text = GetMoreMusicStrings.NoMatch;
					SetListing( true );
				}
				else if ( count == 1 )
				{
					MatchText.Text = count.ToString() + GetMoreMusicStrings.SingleMatch;
					SetListing( true );
				}
				else
				{
					MatchText.Text = count.ToString() + GetMoreMusicStrings.Matches;
					if ( count < 4 )
					{
						SetListing( true );
					}
				}
				
				// append an explicit search term as the last result.
				ExplicitSearchDataItem ess = new ExplicitSearchDataItem( SearchText.Text );
				((ZDataListCollection)List.Model).Add( ess );
				break;
			}
		}

		public void PrimeResults()
		{
			// Resets the stack to a single fresh match for the current text, or leaves it empty
			// under two characters.
			string text = SearchText.Text.ToString();
			matches.Clear();
			if ( text.Length >= 2 )
			{
				matches.Add( dict.Match( text ) );
			}
		}

		public void ShowResults( bool show )
		{
			TipText.Visible = show;
			MatchText.Text = ZStrings.Empty;
			HelpText.Visible = !show;
			if ( show )
			{
				ZDataListCollection list = new ZDataListCollection();
				// show may be true only while the stack is non-empty; HandleKey keeps this by
				// passing text.Length >= 2.
				matchList = (ZDictionaryList)matches[matches.Count - 1];
				matchState = matchList as IZDataState;
				matchState.OnStateChange += myStateDelegate;
				list.Add( matchList );
				List.Model = list;
				// Reports the list's current status immediately, since the list may already be
				// Ready before the delegate was attached.
				HandleState( matchState, matchState.Status ); 
			}
		}
	}
}
