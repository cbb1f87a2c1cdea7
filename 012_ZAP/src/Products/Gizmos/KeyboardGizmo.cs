/*
 * Shows a scrolling row of characters from a named layout, lets the wheel move through them and
 * reports the character under the selector. A static table maps each layout name to its
 * characters. SetKeyboard switches layouts and saves and restores each layout's scroll position.
 * Five key views are kept in a ring and rebuilt as the row scrolls. Apparate must run first,
 * because it computes keyWidth and creates the first views. The chosen character, or '\b', '\n' or
 * '\x7f' for erase, enter and clear, goes to OnKey subscribers, or is posted as a KeyboardEvent
 * when there are none.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Utils;

namespace Products.Gizmos
{
	/// <summary>
	/// Carries one character from the keyboard: a printable key, or '\b', '\n' or '\x7f' for erase,
	/// enter and clear.
	/// </summary>
	public class KeyboardEvent : ZEvent
	{
		public readonly char Key;
		
		public KeyboardEvent(char key)
		{
			this.Key = key;
		}

		public override string ToParamString()
		{
			return string.Format("{0}, key={1}", base.ToParamString(), Key);
		}
	}
	
	public class KeyboardGizmo : Gizmo
	{
    public static readonly ZString KEYBOARD_ABC = "ABC";
    public static readonly ZString KEYBOARD_abc = "abc";
    public static readonly ZString KEYBOARD_123 = "123";
    public static readonly ZString KEYBOARD_hex = "hex";
    public static readonly ZString KEYBOARD_sym = "@#$";
    public static readonly ZString KEYBOARD_AB0 = "AB0";
    public static readonly ZString KEYBOARD_AaB = "AaB";
		
		/// <summary>
		/// Maps layout names to the characters they show. SetKeyboard looks a layout up by exactly
		/// the name it is given.
		/// </summary>
		static Hashtable keyboardTable;
		
		static KeyboardGizmo()
		{
			keyboardTable = new Hashtable();
      keyboardTable[KEYBOARD_ABC] = ZString.Create("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789");
      keyboardTable[KEYBOARD_abc] = ZString.Create("abcdefghijklmnopqrstuvwxyz0123456789");
      keyboardTable[KEYBOARD_123] = ZString.Create("0123456789");
			keyboardTable[KEYBOARD_hex] = ZString.Create("0123456789ABCDEF");
      keyboardTable[KEYBOARD_sym] = ZString.Create("@. /,~!#$%^&*()_+`-={}|[]\\:\";'<>?");
      keyboardTable[KEYBOARD_AB0] = ZString.Create("ABCDEFGHIJKLMNOPQRSTUVWXYZ 0123456789");
      // Upper and lower case letters are interleaved here, followed by digits, symbols and a
      // trailing space, so one layout covers everything.
      keyboardTable[KEYBOARD_AaB] = ZString.Create("AaBbCcDdEeFfGgHhIiJjKkLlMmNnOoPpQqRrSsTtUuVvWwXxYyZz0123456789@./,~!#$%^&*()_+`-={}|[]\\:\";'<>? ");
      // The layouts of the network key and credentials entry (NetworkCredentialPage).
      keyboardTable[(ZString)"ValrolioLowerCase"] = ZString.Create("abcdefghijklmnopqrstuvwxyz");
      keyboardTable[(ZString)"ValrolioUpperCase"] = ZString.Create("ABCDEFGHIJKLMNOPQRSTUVWXYZ");
      keyboardTable[(ZString)"ValrolioNumberSymbol"] = ZString.Create("0123456789@. /,~!#$%^&*()_+`-={}|[]\\:\";'<>?");
		}
		
    /// <summary>
    /// The separator placed between names when the Keyboards getter joins them back into one
    /// string.
    /// </summary>
    static readonly ZString sComma = ",";
		
		ZView selectorView;
    ZString[] keyboards;
    ZString keyboard;
		ZString keys;
		/// <summary>
		/// A ring of keysVisible views. Logical key n lives in slot n mod keysVisible, so scrolling
		/// replaces only the slot that leaves the window.
		/// </summary>
		ZView[] keyViews;
		ZView keyList;
		int keyWidth;
		int keysVisible;
		/// <summary>
		/// Logical index of the leftmost visible key. It can go negative or past keys.Length,
		/// because GetKey wraps it.
		/// </summary>
		int current;
		ZString textFont;
		int textSize;
		uint textColor;
		int outlineSize;
		uint outlineColor;
		/// <summary>
		/// Saves current for each layout, keyed by the lowercased name. Names that differ only in
		/// case, such as ABC and abc, therefore share one saved position.
		/// </summary>
		Hashtable positions;
		
		public KeyboardGizmo()
		{
			selectorView = new ZView();
			selectorView.AttachTo(this);
			
			keyList = new ZView();
			keyList.AttachTo(this);
			
			keysVisible = 5;
			keyViews = new ZView[keysVisible];
			textFont = "system";
			textSize = 28;
			textColor = ZColors.Black;
			outlineSize = 1;
			outlineColor = ZColors.Grey;
			// With five keys this is -5/2 = -2, so the middle key (current + 2) starts on index 0,
			// the layout's first character.
			current = -keysVisible / 2;
			positions = new Hashtable();
			
      // The default layouts. The first one, ABC, becomes active straight away.
      SetKeyboards("ABC,abc,@#$");
		}
		
		public ZString TextFont
		{
			set
			{
				textFont = value;
			}
			get
			{
				return textFont;
			}
		}
		
		public int TextSize
		{
			set
			{
				textSize = value;
			}
			get
			{
				return textSize;
			}
		}
		
		public uint TextColor
		{
			set
			{
				textColor = value;
			}
			get
			{
				return textColor;
			}
		}
		
		public int OutlineSize
		{
			set
			{
				outlineSize = value;
			}
			get
			{
				return outlineSize;
			}
		}
		
		public uint OutlineColor
		{
			set
			{
				outlineColor = value;
			}
			get
			{
				return outlineColor;
			}
		}
		
		
		/// <summary>
		/// Loads the named image and sizes the selector to match it. Apparate centres the selector
		/// using these bounds, so set this before the gizmo appears.
		/// </summary>
		public ZString Selection
		{
			set
			{
        var image = (ZImage) GetResource(value);
				selectorView.SetResource(image, ZAlign.Center);
				selectorView.Bounds = new ZRectangle(0, 0, image.Width, image.Height);
			}
		}
		
		public bool ShowSelection
		{
			set
			{
				selectorView.Visible = value;
			}
			get
			{
				return selectorView.Visible;
			}
		}
		
    public ZString Keyboard
    {
      set
      {
        SetKeyboard(value);
      }
      get
      {
        return keyboard;
      }
    }
    
    public ZString Keyboards
    {
      set
      {
        SetKeyboards(value);
      }
      get
      {
        // Rejoins the layout names with commas; for the defaults this gives "ABC,abc,@#$".
        ZString result = ZStrings.Empty; 
				for (int i = 0; i < keyboards.Length; ++i)
				{
          if (i > 0)
          {
            result += sComma; 
          }
          result += keyboards[i];
        }
        return result; 
      }
    }
		
		public ZString Keys
		{
			get
			{
				return keys;
			}
		}

		public char Key
		{
			get
			{
				// The key under the selector is the middle of the window. For example, current =
				// -2 plus 5/2 = 2 gives GetKey(0).
				return GetKey(current + keysVisible / 2);
			}
		}

    
    public delegate void KeyDelegate(char key);
    
    KeyDelegate keyHandler;
    
    public event KeyDelegate OnKey
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        keyHandler += value;
      }

      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        keyHandler -= value;
      }
    }
    
		public void SetKeyboards(ZString keyboards)
		{
      // The first name in the comma-separated list becomes the active layout.
      this.keyboards = keyboards.Split(',');
			SetKeyboard(this.keyboards[0]);
		}
		
    public void SetKeyboard(ZString keyboard)
    {
      if (this.keyboard != null)
      {
        // Saves the outgoing layout's scroll position before switching. A layout with nothing
        // saved keeps the previous layout's current value.
        positions[this.keyboard.ToString().ToLower()] = current; 
      }
      this.keyboard = keyboard; 
      keys = (ZString)keyboardTable[keyboard];
      object backup = positions[this.keyboard.ToString().ToLower()];
      if (backup != null)
      {
        current = (int)backup; 
      }
      // Once shown, the old row slides up off the top and is detached. The new row starts just
      // below the gizmo, at y = Height, and slides into the same bounds over 300 ms.
      if (Apparated)
      {
        ZAnimation animation = new ZAnimation(300, ZMotion.EASE_IN | ZMotion.EASE_OUT);
        ZRectangle bounds = keyList.Bounds;
        keyList.SetBounds(new ZRectangle(bounds.X, -bounds.Height, bounds.Width, bounds.Height), animation);
        keyList.Detach(animation);
        keyList = new ZView();
        keyList.Bounds = new ZRectangle(bounds.X, Height, bounds.Width, bounds.Height);
        keyList.SetTranslation(current * keyWidth, 0);
        keyList.AttachTo(this);
        keyList.SetBounds(bounds, animation);
        // The new row gets fresh slots, so the old views leave together with the old row.
        keyViews = new ZView[keysVisible];
        for (int i = 0; i < keysVisible; i++)
        {
          CreateKey(current + i, null);
        }
      }
    }
    
    // this will default to calling select, but maybe we'll want to put some more
    // generic behavior in to say validate or whatnot later. Or we can have descendants
    // of this gizmo do that. And we make it virtual so
    // that it's easily overridible. 
    public virtual void HandleSelect()
    {
      Select();
    }
    
		public void Select()
		{
      if (keyHandler != null)
      {
        // Subscribers take priority; the posted KeyboardEvent is used only when no one subscribes.
        keyHandler(Key);
      }
      else
      {
        ZContext.Context.PostEvent(new KeyboardEvent(Key));
      }
		}
    
    public void Erase()
    {
      if (keyHandler != null)
      {
        keyHandler('\b');
      }
      else
      {
        ZContext.Context.PostEvent(new KeyboardEvent('\b'));
      }
    }

    public void Enter()
    {
      if (keyHandler != null)
      {
        keyHandler('\n');
      }
      else
      {
        ZContext.Context.PostEvent(new KeyboardEvent('\n'));
      }
    }

    public void Clear()
    {
      if (keyHandler != null)
      {
        keyHandler('\x7f');
      }
      else
      {
        ZContext.Context.PostEvent(new KeyboardEvent('\x7f'));
      }
    }
		
    public void Next()
    {
      // find the index of the current keyboard, then set the
      // keyboard to the next in the list, mod the length of the list. 
      SetKeyboard(keyboards[(Array.IndexOf(keyboards, keyboard) + 1) % keyboards.Length]);
    }
    
		public ZString GetNextName()
		{
      // Works out the same next name as Next without switching to it.
      return keyboards[(Array.IndexOf(keyboards, keyboard) + 1) % keyboards.Length];
		}
		
		public override void Apparate()
		{
			ZRectangle overbounds = selectorView.Bounds;
			// Centres the selector in the gizmo using the size set by Selection.
			selectorView.Bounds = new ZRectangle((Width - overbounds.Width) / 2, (Height - overbounds.Height) / 2, overbounds.Width, overbounds.Height);
			
			ZRectangle bounds = Bounds;

			// Integer division can leave spare pixels, which are split into equal margins. For
			// example, width 302 gives keyWidth 60, a row width of 300 and x = 1.
			keyWidth = bounds.Width / keysVisible;
			
			int width = keysVisible * keyWidth;
			
			keyList.Bounds = new ZRectangle((bounds.Width - width) / 2, 0, width, bounds.Height);
				
			for (int i = 0; i < keysVisible; i++)
			{
				CreateKey(current + i, null);
			}

			// The row's translation follows current * keyWidth, because each key sits at n *
			// keyWidth inside keyList.
			keyList.SetTranslation(current * keyWidth, 0);
		}
		
		private char GetKey(int n)
		{
			int i = n % keys.Length;
			
			// make sure that % behaves like a modulus function
			
			i = (i + keys.Length) % keys.Length;
										 
			return keys[i];
		}
		
		private void CreateKey(int n, ZAnimation fade)
		{
			int i = n % keyViews.Length;
			
			// make sure that % behaves like a modulus function

			i = (i + keyViews.Length) % keyViews.Length;

			// Whatever view held this slot is replaced; it is detached only after the new view is
			// attached.
			ZView oldView = keyViews[i];
			
			ZView view = new ZView();
			ZString ch = ZString.Format("{0}", GetKey(n));
			
      ZText text = new ZText(ch, textFont, textSize, textColor);
      text.SetOutline(outlineColor, outlineSize);
			view.SetResource(text, ZAlign.Center);
			
			// Keys are placed by their logical index, so scrolling moves the whole row rather than
			// each key.
			view.Bounds = new ZRectangle(n * keyWidth, 0, keyWidth, keyList.Height);
			
			view.AttachTo(keyList);
			
			keyViews[i] = view;
			
			if (oldView != null)
			{
				oldView.Detach(fade);
			}
		}
    
    protected void SelectRight()
    {
			ZAnimation animation = new ZAnimation(200, ZMotion.EASE_IN | ZMotion.EASE_OUT);
      // The key that enters on the right is created first, in the slot of the key leaving on the
      // left. For example, with current 0, key 5 replaces key 0 in slot 0, and then the row
      // animates over 200 ms.
      CreateKey(current + keysVisible, animation);
      ++current;
			keyList.SetTranslation(current * keyWidth, 0, animation);
    }
    
    protected void SelectLeft()
    {
			ZAnimation animation = new ZAnimation(200, ZMotion.EASE_IN | ZMotion.EASE_OUT);
			// The mirror of SelectRight: key current - 1 takes the slot of the key leaving on the
			// right.
			CreateKey(current - 1, animation);
			--current;
			keyList.SetTranslation(current * keyWidth, 0, animation);
    }
		
		public override bool HandleUIEvent(ZUIEvent evt)
		{
      ZWheelEvent wheel = evt as ZWheelEvent;
      if (wheel != null)
      {
        switch (wheel.Direction)
        {
          case ZSpinDirection.Clockwise:
          {
            int n = wheel.Delta;
            
            while (n-- > 0)
            {
              SelectRight(); 
            }
          }
          return true;
          case ZSpinDirection.Counterclockwise:
          {
            // Delta is negated for this direction, so steps are taken only when it is negative.
            int n = -wheel.Delta;
            
            while (n-- > 0)
            {
              SelectLeft(); 
            }
          }
          return true;
        }
      }
      ZButtonEvent button = evt as ZButtonEvent;
      if (button != null)
      {
        switch (button.Button)
        {
          case ZButton.Next:
            Enter(); 
            return true;
          case ZButton.Back:
          case ZButton.Previous:
            // A release only consumes the event. A press asks for button details and then erases,
            // and any other state erases as well.
            switch (button.State)
            {
              case ZButtonState.Pressed:
                RequestButtonDetails(button, 500, 50);
                break;
              case ZButtonState.Released:
                return true;
            }
            Erase(); 
            return true;
          case ZButton.Select:
            // Only the press selects, so a release does not type a character twice.
            if (button.State == ZButtonState.Pressed)
            {
              HandleSelect(); 
            }
            return true;
        }
      }
			// Events not handled here are left for other handlers.
			return false;
		}
	}
}
