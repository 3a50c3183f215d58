/*
 * Holds the last seen caption of one editor window under a file hash. LaunchEvent raises the
 * static TextChange event with the old and new caption, then stores the new one.
 */
using System;

namespace MireRex.SSMSTools2012.Tabs
{
	class TabTitle
	{
		//Variables
		private string _currentTitle;
		private int _fileHash = 0;

		internal delegate void TextChangeHandler(object Sender, int FileHash, string PreviousText, string CurrentText);
		internal static event TextChangeHandler TextChange = null;

		//Constructors
		internal TabTitle(int FileHash, string CurrentTitle)
		{
			this.FileHash = FileHash;
			this.CurrentTitle = CurrentTitle;
		}

		//AccessMethods
		internal string CurrentTitle { get { return _currentTitle; } set { _currentTitle = value; } }
		internal int FileHash { get { return _fileHash; } set { _fileHash = value; } }

		//OperationMethods

		internal Boolean IsTitleUpdated(string Title)
		{
			return (CurrentTitle != Title);
		}

		internal void LaunchEvent(string Title)
		{
			if (TextChange != null)
			{
				TextChange(this, FileHash, CurrentTitle, Title);
			}
			// The caption is stored after raising, so IsTitleUpdated turns false for it and the
			// same change is not reported twice.
			CurrentTitle = Title;
		}
	}

}
