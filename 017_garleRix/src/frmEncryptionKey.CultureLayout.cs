/*
 * Repositions and resizes the controls of a frmEncryptionKey form according to a culture name
 * string. A single switch picks a block of hard-coded pixel values. The "English US" block lays
 * out the whole form: its outer size, four 1-pixel border strips, three group boxes that share one
 * rectangle, the navigation buttons and every inner field. Each of the other seven named cultures
 * changes only the inner labels, text boxes, radio buttons and two buttons, mostly widening labels
 * and giving them fixed sizes. After the switch, any name other than "English US" also moves
 * lblClientSQLVersion, and any exception is logged instead of thrown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Data.SqlClient;

namespace garleRix
{
	public partial class frmEncryptionKey : Form
	{
		/// <summary>
		/// Applies one fixed layout, chosen by an exact match of sCulture against eight names, and
		/// returns nothing; only the Location, Size and AutoSize of existing controls change. A
		/// name that matches no case still reaches the lblClientSQLVersion move after the switch,
		/// because it differs from "English US"; a null name does the same. The English US branch
		/// sets no label Size or AutoSize, so those keep whatever values they hold when it runs,
		/// including values left by an earlier call with another culture.
		/// </summary>
		private void SetLocation(string sCulture){
			// The try wraps the whole layout, so an exception thrown by any setter below goes to
			// the log in the catch instead of reaching the caller.
			try
			{

				// A string switch in C# uses ordinal, case-sensitive equality, so "english us" or
				// a name with a trailing space matches nothing. All coordinates below are pixels
				// relative to each control's parent container, not to the form.
				switch (sCulture)
				{
					// This is the only branch that sets the form size, the border panels, the
					// three group boxes and the Back, Next and Cancel buttons. Every other branch
					// leaves those at the values they already hold.
					case ("English US"):
						// The outer size is 760 x 444. The border strips below sit at x = 759 and
						// y = 443, the last column and row inside these bounds, so a change here
						// needs those four panels moved to match.
						this.Size = new System.Drawing.Size(760,444);
						// The header strip spans the full 760-pixel width and is 39 high.
						// pnlControls on the next line fits inside that height: it starts at y =
						// 9, is 23 high and ends at y = 32.
						pnltopPanel.Location = new System.Drawing.Point(0, 1);				pnltopPanel.Size = new System.Drawing.Size(760, 39);
						// At x = 679 with width 78, this block ends at x = 757, three pixels short
						// of the 760-pixel form edge.
						pnlControls.Location = new System.Drawing.Point(679, 9);			pnlControls.Size = new System.Drawing.Size(78, 23);
						// A 1-pixel-wide strip at x = 759, the last column of the 760-pixel form.
						// Starting at y = -9 with height 453, it runs down to y = 444 and covers
						// the full form height.
						pnlRightPanel.Location = new System.Drawing.Point(759, -9);			pnlRightPanel.Size = new System.Drawing.Size(1, 453); 
						// The left counterpart in column 0, running from y = -3 down to y = 443
						// (-3 + 446).
						pnlLeftPanel.Location = new System.Drawing.Point(0, -3);			pnlLeftPanel.Size = new System.Drawing.Size(1, 446);
						// A 1-pixel strip in row 443, the last row of the 444-pixel form. Its
						// width of 761 runs one pixel past the 760-pixel edge.
						pnlBottom.Location = new System.Drawing.Point(0, 443);				pnlBottom.Size = new System.Drawing.Size(761, 1); 
						// The top strip in row 0 has the same 761 width as the bottom one, so the
						// four strips together trace the form's outline.
						pnlTop.Location = new System.Drawing.Point(0, 0);					pnlTop.Size = new System.Drawing.Size(761, 1);
						// grpWebInput, grpRestore and grpProgress all get this same rectangle at
						// (18, 14), 724 x 344, ending at x = 742 and y = 358. They occupy one slot
						// and this method does not set which of them is visible; keep all three in
						// step if this rectangle changes.
						grpWebInput.Location = new System.Drawing.Point(18, 14);			grpWebInput.Size = new System.Drawing.Size(724, 344);
						lblHeader.Location = new System.Drawing.Point(11, 9);
						// The radio buttons, label and text box from here to rdManualBtn are moved
						// but not resized. Both radio buttons share the x = 188 column, 104 pixels
						// apart vertically (102 and 206).
						rdBtnKeyFile.Location = new System.Drawing.Point(188, 102);			
						// The label sits 16 pixels right of the radio column and 20 pixels above
						// txtWebKeyLocation, which starts at x = 207 on row y = 150.
						lblKeyFileLocation.Location = new System.Drawing.Point(204, 130);	
						// The text box shares row y = 150 with btnWebBrowseKey at x = 408, so 201
						// pixels separate their left edges.
						txtWebKeyLocation.Location = new System.Drawing.Point(207, 150); 
						rdManualBtn.Location = new System.Drawing.Point(188, 206);
						// The button row starts at y = 365 or 366, seven or eight pixels below the
						// group boxes' bottom edge at y = 358. btnBack is 26 high at y = 365,
						// while btnNext and btnCancel are 25 high at y = 366, so all three end at
						// y = 391. btnBack at x = 18 lines up with the groups' left edge.
						btnBack.Location = new System.Drawing.Point(18, 365);				btnBack.Size = new System.Drawing.Size(75, 26);
						btnNext.Location = new System.Drawing.Point(583, 366);				btnNext.Size = new System.Drawing.Size(75, 25);
						// btnCancel ends at 667 + 75 = 742, flush with the group boxes' right
						// edge. btnNext ends at 583 + 75 = 658, leaving a 9-pixel gap before
						// btnCancel.
						btnCancel.Location = new System.Drawing.Point(667, 366);			btnCancel.Size = new System.Drawing.Size(75, 25);
						// In this branch the browse button is 129 wide and ends at x = 537. Every
						// other branch keeps the position (408, 150) but widens it to 217.
						btnWebBrowseKey.Location = new System.Drawing.Point(408, 150);		btnWebBrowseKey.Size = new System.Drawing.Size(129, 22);
						// The width of 91 is the same in every branch; the other branches only
						// shift the button from x = 155 to 163.
						btnAdvanced.Location = new System.Drawing.Point(155, 234);			btnAdvanced.Size = new System.Drawing.Size(91, 25);

						// This is the same rectangle as grpWebInput above. The three group boxes
						// inside it form one full-width strip over two side-by-side columns.
						grpRestore.Location = new System.Drawing.Point(18, 14);				grpRestore.Size = new System.Drawing.Size(724, 344);
						// gbDB starts at x = 10 and, with width 704, ends at 714, leaving the same
						// 10-pixel margin on the right of the 724-wide group.
						gbDB.Location = new System.Drawing.Point(10, 10);					gbDB.Size = new System.Drawing.Size(704, 42);
						// The left column runs from x = 10 to 286. gbSQL on the next line starts
						// at 294, an 8-pixel gap, and ends at 294 + 420 = 714, matching gbDB's
						// right edge. Both columns are 276 high and end at y = 334, ten pixels
						// above the group's 344 bottom.
						gbFTP.Location = new System.Drawing.Point(10, 58);					gbFTP.Size = new System.Drawing.Size(276, 276);
						gbSQL.Location = new System.Drawing.Point(294, 58);					gbSQL.Size = new System.Drawing.Size(420, 276);
						// In this branch the database label and its two radio buttons sit around x
						// = 261 to 397 on rows y = 15 to 16. Every other branch moves them left
						// and up, to y = 10 to 12.
						lblDB.Location = new System.Drawing.Point(261, 16);	
						rbAccess.Location = new System.Drawing.Point(331, 15); 
						rbSQL.Location = new System.Drawing.Point(397, 15);	
						// Each FTP label sits two or three pixels below its text box (30 against
						// 27, 96 against 94). All six FTP text boxes share x = 126 here and x =
						// 134 in the other branches, so moving one box means moving the whole
						// column.
						lblFTPURL.Location = new System.Drawing.Point(48, 30);				
						txtFTPURL.Location = new System.Drawing.Point(126, 27); 
						lblFTPPort.Location = new System.Drawing.Point(45, 63);				
						txtFTPPort.Location = new System.Drawing.Point(126, 60); 
						lblUser.Location = new System.Drawing.Point(80, 96);				
						txtFTPUser.Location = new System.Drawing.Point(126, 94); 
						lblPassword.Location = new System.Drawing.Point(57, 131);			
						txtFTPPassword.Location = new System.Drawing.Point(126, 128); 
						lblFTPAccountGroup.Location = new System.Drawing.Point(75, 168);	
						txtFTPAccountGroup.Location = new System.Drawing.Point(126, 165); 
						// lblKey starts at x = 28, further left than the other FTP labels, while
						// its text box keeps the shared x = 126 column.
						lblKey.Location = new System.Drawing.Point(28, 204);				
						txtEKey.Location = new System.Drawing.Point(126, 201); 
						// The ASCII and hex radio buttons share row y = 238, below the last FTP
						// text box at y = 201. The other branches shift only the ASCII one, from x
						// = 31 to 21.
						rbAsciiFormat.Location = new System.Drawing.Point(31, 238);			
						rbHexFormat.Location = new System.Drawing.Point(93, 238);

						// In the SQL column the instance list and the text boxes share x = 111
						// here and x = 102 in the other branches. Each label here is moved only,
						// not resized, and starts at its own x between 18 and 45.
						lblSQLServerName.Location = new System.Drawing.Point(45, 29);		
						// The list sits at y = 26, three pixels above its label at y = 29, the
						// same offset the text boxes below keep with their labels.
						cmbListofInstances.Location = new System.Drawing.Point(111, 26);
						// The two authentication radio buttons share row y = 60.
						// rbUseSQLAuthendication stays at x = 273 in every branch, while the
						// Windows one follows the text-box column.
						rbUseWindowsAuthendication.Location = new System.Drawing.Point(111, 60);
						rbUseSQLAuthendication.Location = new System.Drawing.Point(273, 60);
						lblSQLUsername.Location = new System.Drawing.Point(34, 96);			
						txtSQLUsername.Location = new System.Drawing.Point(111, 93); 
						lblSQLPassword.Location = new System.Drawing.Point(38, 132);		
						txtSQLPassword.Location = new System.Drawing.Point(111, 129); 
						lblSQLDatabase.Location = new System.Drawing.Point(40, 168);		
						txtSQLDatabase.Location = new System.Drawing.Point(111, 165); 
						// The data-file path label starts furthest left of the SQL labels, at x =
						// 18.
						lblSQLDataFilePath.Location = new System.Drawing.Point(18, 203);	
						txtSQLDataFilePath.Location = new System.Drawing.Point(111, 200); 

                        // The progress group takes the same slot as the other two groups. Its
                        // label and bar are placed at y = 149 and 173 within its 344-pixel height,
                        // and the bar is moved but not resized.
                        grpProgress.Location = new System.Drawing.Point(18, 14);			
						grpProgress.Size = new System.Drawing.Size(724, 344);
						lblProgress.Location = new System.Drawing.Point(7, 149);			
						prgDisaster.Location = new System.Drawing.Point(10, 173);
                        break;

					// The seven non-English branches carry identical values except for lblDB's x
					// position: 18 here and for Portuguese and Spanish, 58 for German, Hungarian,
					// Italian and Swedish. None of them sets the form size, border panels, group
					// boxes or navigation buttons, so those keep their current layout. Each branch
					// is a separate copy, so a change to one does not reach the others.
					case ("French (Canadian)"):
						// The browse button keeps its English position but grows from 129 to 217
						// wide, so it now ends at x = 625 instead of 537.
						btnWebBrowseKey.Location = new System.Drawing.Point(408, 150);	btnWebBrowseKey.Size = new System.Drawing.Size(217, 22);
						// The database label moves toward the left of its strip. The two radio
						// buttons follow at x = 131 and 197 and move up from y = 15 to 10.
						lblDB.Location = new System.Drawing.Point(18, 12);
						rbAccess.Location = new System.Drawing.Point(131, 10); 
						rbSQL.Location = new System.Drawing.Point(197, 10);	
						// From here the FTP labels start at x = 18 with explicit sizes. The text
						// boxes move to x = 134 and are set to 120 x 20, so each box ends at x =
						// 254.
						lblFTPURL.Location = new System.Drawing.Point(18, 30);				lblFTPURL.Size = new System.Drawing.Size(63, 13);
						txtFTPURL.Location = new System.Drawing.Point(134, 27);				txtFTPURL.Size = new System.Drawing.Size(120, 20);
						lblFTPPort.Location = new System.Drawing.Point(18, 63);				lblFTPPort.Size = new System.Drawing.Size(60, 13);
						txtFTPPort.Location = new System.Drawing.Point(134, 60);			txtFTPPort.Size = new System.Drawing.Size(120, 20);
						lblUser.Location = new System.Drawing.Point(18, 96);				lblUser.Size = new System.Drawing.Size(33, 13);
						txtFTPUser.Location = new System.Drawing.Point(134, 94);			txtFTPUser.Size = new System.Drawing.Size(120, 20);
						lblPassword.Location = new System.Drawing.Point(18, 131);			lblPassword.Size = new System.Drawing.Size(53, 13);
						txtFTPPassword.Location = new System.Drawing.Point(134, 128);		txtFTPPassword.Size = new System.Drawing.Size(120, 20);
						lblFTPAccountGroup.Location = new System.Drawing.Point(18, 168);	lblFTPAccountGroup.Size = new System.Drawing.Size(36, 13);
						txtFTPAccountGroup.Location = new System.Drawing.Point(134, 165);	txtFTPAccountGroup.Size = new System.Drawing.Size(120, 20);
						// lblKey gets 111 x 25 with AutoSize turned off, so it keeps this fixed
						// box rather than sizing itself to its text. Starting at x = 18, it ends
						// at x = 129, five pixels before the text boxes at x = 134.
						lblKey.Location = new System.Drawing.Point(18, 204);				lblKey.Size = new System.Drawing.Size(111, 25); lblKey.AutoSize = false;
						txtEKey.Location = new System.Drawing.Point(134, 201);				txtEKey.Size = new System.Drawing.Size(120, 20);
						// Only the non-English branches place txtKey, and they give it exactly the
						// same rectangle as txtEKey, so the two controls overlap completely.
						txtKey.Location = new System.Drawing.Point(134, 201);				txtKey.Size = new System.Drawing.Size(120, 20);
						// Only the ASCII radio button moves, from x = 31 to 21; the hex one stays
						// at x = 93.
						rbAsciiFormat.Location = new System.Drawing.Point(21, 238); 
						rbHexFormat.Location = new System.Drawing.Point(93, 238);
						// At x = 163 with width 91, the button's right edge is at 254, the same as
						// the 134 + 120 right edge of the FTP text boxes above.
						btnAdvanced.Location = new System.Drawing.Point(163, 234);			btnAdvanced.Size = new System.Drawing.Size(91, 25);
						// The SQL labels move to x = 4, get width 96 and have AutoSize turned off,
						// so they end at x = 100. The instance list and text boxes move to x =
						// 102, two pixels further right, and widen to 307, ending at x = 409.
						lblSQLServerName.Location = new System.Drawing.Point(4, 29);		lblSQLServerName.Size = new System.Drawing.Size(96, 28);	lblSQLServerName.AutoSize = false;
						// The instance list is 21 high, one pixel taller than the 20-pixel text
						// boxes below it.
						cmbListofInstances.Location = new System.Drawing.Point(102, 26);	cmbListofInstances.Size = new System.Drawing.Size(307, 21);  
						// The Windows authentication radio button follows the new x = 102 column;
						// the SQL authentication one stays at x = 273.
						rbUseWindowsAuthendication.Location = new System.Drawing.Point(102, 60);
						rbUseSQLAuthendication.Location = new System.Drawing.Point(273, 60);
						lblSQLUsername.Location = new System.Drawing.Point(4, 96);			lblSQLUsername.Size = new System.Drawing.Size(96, 24);		lblSQLUsername.AutoSize = false;
						txtSQLUsername.Location = new System.Drawing.Point(102, 93);		txtSQLUsername.Size = new System.Drawing.Size(307, 20);
						lblSQLPassword.Location = new System.Drawing.Point(4, 132);			lblSQLPassword.Size = new System.Drawing.Size(96, 25);		lblSQLPassword.AutoSize = false;
						txtSQLPassword.Location = new System.Drawing.Point(102, 129);		txtSQLPassword.Size = new System.Drawing.Size(307, 20);
						lblSQLDatabase.Location = new System.Drawing.Point(4, 168);			lblSQLDatabase.Size = new System.Drawing.Size(96, 26);		lblSQLDatabase.AutoSize = false;
						txtSQLDatabase.Location = new System.Drawing.Point(102, 165);		txtSQLDatabase.Size = new System.Drawing.Size(307, 20);
						// The data-file path row gets the tallest boxes: the label is 96 x 49 and
						// its text box is 55 high. The row therefore spans y = 200 to 255, the
						// deepest in the SQL column.
						lblSQLDataFilePath.Location = new System.Drawing.Point(4, 203);		lblSQLDataFilePath.Size = new System.Drawing.Size(96, 49);	lblSQLDataFilePath.AutoSize = false;
						txtSQLDataFilePath.Location = new System.Drawing.Point(102, 200);	txtSQLDataFilePath.Size = new System.Drawing.Size(307, 55);
                        break;

					// Same values as the French (Canadian) branch except lblDB at x = 58, forty
					// pixels further right.
					case ("German"):
						btnWebBrowseKey.Location = new System.Drawing.Point(408, 150);		btnWebBrowseKey.Size = new System.Drawing.Size(217, 22);
						// x = 58 is shared with the Hungarian, Italian and Swedish branches; the
						// radio buttons stay at 131 and 197 whichever lblDB position is used.
						lblDB.Location = new System.Drawing.Point(58, 12);
						rbAccess.Location = new System.Drawing.Point(131, 10); 
						rbSQL.Location = new System.Drawing.Point(197, 10);	
						lblFTPURL.Location = new System.Drawing.Point(18, 30);				lblFTPURL.Size = new System.Drawing.Size(63, 13);
						txtFTPURL.Location = new System.Drawing.Point(134, 27);				txtFTPURL.Size = new System.Drawing.Size(120, 20);
						lblFTPPort.Location = new System.Drawing.Point(18, 63);				lblFTPPort.Size = new System.Drawing.Size(60, 13);
						txtFTPPort.Location = new System.Drawing.Point(134, 60);			txtFTPPort.Size = new System.Drawing.Size(120, 20);
						lblUser.Location = new System.Drawing.Point(18, 96);				lblUser.Size = new System.Drawing.Size(33, 13);
						txtFTPUser.Location = new System.Drawing.Point(134, 94);			txtFTPUser.Size = new System.Drawing.Size(120, 20);
						lblPassword.Location = new System.Drawing.Point(18, 131);			lblPassword.Size = new System.Drawing.Size(53, 13);
						txtFTPPassword.Location = new System.Drawing.Point(134, 128);		txtFTPPassword.Size = new System.Drawing.Size(120, 20);
						lblFTPAccountGroup.Location = new System.Drawing.Point(18, 168);	lblFTPAccountGroup.Size = new System.Drawing.Size(36, 13);
						txtFTPAccountGroup.Location = new System.Drawing.Point(134, 165);	txtFTPAccountGroup.Size = new System.Drawing.Size(120, 20);
						lblKey.Location = new System.Drawing.Point(18, 204);				lblKey.Size = new System.Drawing.Size(111, 25); lblKey.AutoSize = false;
						txtEKey.Location = new System.Drawing.Point(134, 201);				txtEKey.Size = new System.Drawing.Size(120, 20);
						txtKey.Location = new System.Drawing.Point(134, 201);				txtKey.Size = new System.Drawing.Size(120, 20);
						rbAsciiFormat.Location = new System.Drawing.Point(21, 238);			rbHexFormat.Location = new System.Drawing.Point(93, 238);
						btnAdvanced.Location = new System.Drawing.Point(163, 234);			btnAdvanced.Size = new System.Drawing.Size(91, 25);
						lblSQLServerName.Location = new System.Drawing.Point(4, 29);		lblSQLServerName.Size = new System.Drawing.Size(96, 28);	lblSQLServerName.AutoSize = false;
						cmbListofInstances.Location = new System.Drawing.Point(102, 26);	cmbListofInstances.Size = new System.Drawing.Size(307, 21);  
						rbUseWindowsAuthendication.Location = new System.Drawing.Point(102, 60);
						rbUseSQLAuthendication.Location = new System.Drawing.Point(273, 60);
						lblSQLUsername.Location = new System.Drawing.Point(4, 96);			lblSQLUsername.Size = new System.Drawing.Size(96, 24);		lblSQLUsername.AutoSize = false;
						txtSQLUsername.Location = new System.Drawing.Point(102, 93);		txtSQLUsername.Size = new System.Drawing.Size(307, 20);
						lblSQLPassword.Location = new System.Drawing.Point(4, 132);			lblSQLPassword.Size = new System.Drawing.Size(96, 25);		lblSQLPassword.AutoSize = false;
						txtSQLPassword.Location = new System.Drawing.Point(102, 129);		txtSQLPassword.Size = new System.Drawing.Size(307, 20);
						lblSQLDatabase.Location = new System.Drawing.Point(4, 168);			lblSQLDatabase.Size = new System.Drawing.Size(96, 26);		lblSQLDatabase.AutoSize = false;
						txtSQLDatabase.Location = new System.Drawing.Point(102, 165);		txtSQLDatabase.Size = new System.Drawing.Size(307, 20);
						lblSQLDataFilePath.Location = new System.Drawing.Point(4, 203);		lblSQLDataFilePath.Size = new System.Drawing.Size(96, 49);	lblSQLDataFilePath.AutoSize = false;
						txtSQLDataFilePath.Location = new System.Drawing.Point(102, 200);	txtSQLDataFilePath.Size = new System.Drawing.Size(307, 55);
                        break;

					// Every value here equals the German branch, including lblDB at x = 58.
					case ("Hungarian"):
						btnWebBrowseKey.Location = new System.Drawing.Point(408, 150);		btnWebBrowseKey.Size = new System.Drawing.Size(217, 22);
						lblDB.Location = new System.Drawing.Point(58, 12);
						rbAccess.Location = new System.Drawing.Point(131, 10); 
						rbSQL.Location = new System.Drawing.Point(197, 10);	
						lblFTPURL.Location = new System.Drawing.Point(18, 30);				lblFTPURL.Size = new System.Drawing.Size(63, 13);
						txtFTPURL.Location = new System.Drawing.Point(134, 27);				txtFTPURL.Size = new System.Drawing.Size(120, 20);
						lblFTPPort.Location = new System.Drawing.Point(18, 63);				lblFTPPort.Size = new System.Drawing.Size(60, 13);
						txtFTPPort.Location = new System.Drawing.Point(134, 60);			txtFTPPort.Size = new System.Drawing.Size(120, 20);
						lblUser.Location = new System.Drawing.Point(18, 96);				lblUser.Size = new System.Drawing.Size(33, 13);
						txtFTPUser.Location = new System.Drawing.Point(134, 94);			txtFTPUser.Size = new System.Drawing.Size(120, 20);
						lblPassword.Location = new System.Drawing.Point(18, 131);			lblPassword.Size = new System.Drawing.Size(53, 13);
						txtFTPPassword.Location = new System.Drawing.Point(134, 128);		txtFTPPassword.Size = new System.Drawing.Size(120, 20);
						lblFTPAccountGroup.Location = new System.Drawing.Point(18, 168);	lblFTPAccountGroup.Size = new System.Drawing.Size(36, 13);
						txtFTPAccountGroup.Location = new System.Drawing.Point(134, 165);	txtFTPAccountGroup.Size = new System.Drawing.Size(120, 20);
						lblKey.Location = new System.Drawing.Point(18, 204);				lblKey.Size = new System.Drawing.Size(111, 25); lblKey.AutoSize = false;
						txtEKey.Location = new System.Drawing.Point(134, 201);				txtEKey.Size = new System.Drawing.Size(120, 20);
						txtKey.Location = new System.Drawing.Point(134, 201);				txtKey.Size = new System.Drawing.Size(120, 20);
						rbAsciiFormat.Location = new System.Drawing.Point(21, 238);			rbHexFormat.Location = new System.Drawing.Point(93, 238);
						btnAdvanced.Location = new System.Drawing.Point(163, 234);			btnAdvanced.Size = new System.Drawing.Size(91, 25);
						lblSQLServerName.Location = new System.Drawing.Point(4, 29);		lblSQLServerName.Size = new System.Drawing.Size(96, 28);	lblSQLServerName.AutoSize = false;
						cmbListofInstances.Location = new System.Drawing.Point(102, 26);	cmbListofInstances.Size = new System.Drawing.Size(307, 21);  
						rbUseWindowsAuthendication.Location = new System.Drawing.Point(102, 60);
						rbUseSQLAuthendication.Location = new System.Drawing.Point(273, 60);
						lblSQLUsername.Location = new System.Drawing.Point(4, 96);			lblSQLUsername.Size = new System.Drawing.Size(96, 24);		lblSQLUsername.AutoSize = false;
						txtSQLUsername.Location = new System.Drawing.Point(102, 93);		txtSQLUsername.Size = new System.Drawing.Size(307, 20);
						lblSQLPassword.Location = new System.Drawing.Point(4, 132);			lblSQLPassword.Size = new System.Drawing.Size(96, 25);		lblSQLPassword.AutoSize = false;
						txtSQLPassword.Location = new System.Drawing.Point(102, 129);		txtSQLPassword.Size = new System.Drawing.Size(307, 20);
						lblSQLDatabase.Location = new System.Drawing.Point(4, 168);			lblSQLDatabase.Size = new System.Drawing.Size(96, 26);		lblSQLDatabase.AutoSize = false;
						txtSQLDatabase.Location = new System.Drawing.Point(102, 165);		txtSQLDatabase.Size = new System.Drawing.Size(307, 20);
						lblSQLDataFilePath.Location = new System.Drawing.Point(4, 203);		lblSQLDataFilePath.Size = new System.Drawing.Size(96, 49);	lblSQLDataFilePath.AutoSize = false;
						txtSQLDataFilePath.Location = new System.Drawing.Point(102, 200);	txtSQLDataFilePath.Size = new System.Drawing.Size(307, 55);
                        break;

					// Every value here equals the German branch, including lblDB at x = 58.
					case ("Italian"):
						btnWebBrowseKey.Location = new System.Drawing.Point(408, 150);		btnWebBrowseKey.Size = new System.Drawing.Size(217, 22);
						lblDB.Location = new System.Drawing.Point(58, 12);
						rbAccess.Location = new System.Drawing.Point(131, 10); 
						rbSQL.Location = new System.Drawing.Point(197, 10);	
						lblFTPURL.Location = new System.Drawing.Point(18, 30);				lblFTPURL.Size = new System.Drawing.Size(63, 13);
						txtFTPURL.Location = new System.Drawing.Point(134, 27);				txtFTPURL.Size = new System.Drawing.Size(120, 20);
						lblFTPPort.Location = new System.Drawing.Point(18, 63);				lblFTPPort.Size = new System.Drawing.Size(60, 13);
						txtFTPPort.Location = new System.Drawing.Point(134, 60);			txtFTPPort.Size = new System.Drawing.Size(120, 20);
						lblUser.Location = new System.Drawing.Point(18, 96);				lblUser.Size = new System.Drawing.Size(33, 13);
						txtFTPUser.Location = new System.Drawing.Point(134, 94);			txtFTPUser.Size = new System.Drawing.Size(120, 20);
						lblPassword.Location = new System.Drawing.Point(18, 131);			lblPassword.Size = new System.Drawing.Size(53, 13);
						txtFTPPassword.Location = new System.Drawing.Point(134, 128);		txtFTPPassword.Size = new System.Drawing.Size(120, 20);
						lblFTPAccountGroup.Location = new System.Drawing.Point(18, 168);	lblFTPAccountGroup.Size = new System.Drawing.Size(36, 13);
						txtFTPAccountGroup.Location = new System.Drawing.Point(134, 165);	txtFTPAccountGroup.Size = new System.Drawing.Size(120, 20);
						lblKey.Location = new System.Drawing.Point(18, 204);				lblKey.Size = new System.Drawing.Size(111, 25); lblKey.AutoSize = false;
						txtEKey.Location = new System.Drawing.Point(134, 201);				txtEKey.Size = new System.Drawing.Size(120, 20);
						txtKey.Location = new System.Drawing.Point(134, 201);				txtKey.Size = new System.Drawing.Size(120, 20);
						rbAsciiFormat.Location = new System.Drawing.Point(21, 238);			rbHexFormat.Location = new System.Drawing.Point(93, 238);
						btnAdvanced.Location = new System.Drawing.Point(163, 234);			btnAdvanced.Size = new System.Drawing.Size(91, 25);
						lblSQLServerName.Location = new System.Drawing.Point(4, 29);		lblSQLServerName.Size = new System.Drawing.Size(96, 28);	lblSQLServerName.AutoSize = false;
						cmbListofInstances.Location = new System.Drawing.Point(102, 26);	cmbListofInstances.Size = new System.Drawing.Size(307, 21);  
						rbUseWindowsAuthendication.Location = new System.Drawing.Point(102, 60);
						rbUseSQLAuthendication.Location = new System.Drawing.Point(273, 60);
						lblSQLUsername.Location = new System.Drawing.Point(4, 96);			lblSQLUsername.Size = new System.Drawing.Size(96, 24);		lblSQLUsername.AutoSize = false;
						txtSQLUsername.Location = new System.Drawing.Point(102, 93);		txtSQLUsername.Size = new System.Drawing.Size(307, 20);
						lblSQLPassword.Location = new System.Drawing.Point(4, 132);			lblSQLPassword.Size = new System.Drawing.Size(96, 25);		lblSQLPassword.AutoSize = false;
						txtSQLPassword.Location = new System.Drawing.Point(102, 129);		txtSQLPassword.Size = new System.Drawing.Size(307, 20);
						lblSQLDatabase.Location = new System.Drawing.Point(4, 168);			lblSQLDatabase.Size = new System.Drawing.Size(96, 26);		lblSQLDatabase.AutoSize = false;
						txtSQLDatabase.Location = new System.Drawing.Point(102, 165);		txtSQLDatabase.Size = new System.Drawing.Size(307, 20);
						lblSQLDataFilePath.Location = new System.Drawing.Point(4, 203);		lblSQLDataFilePath.Size = new System.Drawing.Size(96, 49);	lblSQLDataFilePath.AutoSize = false;
						txtSQLDataFilePath.Location = new System.Drawing.Point(102, 200);	txtSQLDataFilePath.Size = new System.Drawing.Size(307, 55);
                        break;

					// Every value here equals the French (Canadian) branch.
					case ("Portuguese"):
						btnWebBrowseKey.Location = new System.Drawing.Point(408, 150);		btnWebBrowseKey.Size = new System.Drawing.Size(217, 22);
						// x = 18, as for French (Canadian) and Spanish, leaves 113 pixels before
						// rbAccess at x = 131.
						lblDB.Location = new System.Drawing.Point(18, 12);
						rbAccess.Location = new System.Drawing.Point(131, 10); 
						rbSQL.Location = new System.Drawing.Point(197, 10);	
						lblFTPURL.Location = new System.Drawing.Point(18, 30);				lblFTPURL.Size = new System.Drawing.Size(63, 13);
						txtFTPURL.Location = new System.Drawing.Point(134, 27);				txtFTPURL.Size = new System.Drawing.Size(120, 20);
						lblFTPPort.Location = new System.Drawing.Point(18, 63);				lblFTPPort.Size = new System.Drawing.Size(60, 13);
						txtFTPPort.Location = new System.Drawing.Point(134, 60);			txtFTPPort.Size = new System.Drawing.Size(120, 20);
						lblUser.Location = new System.Drawing.Point(18, 96);				lblUser.Size = new System.Drawing.Size(33, 13);
						txtFTPUser.Location = new System.Drawing.Point(134, 94);			txtFTPUser.Size = new System.Drawing.Size(120, 20);
						lblPassword.Location = new System.Drawing.Point(18, 131);			lblPassword.Size = new System.Drawing.Size(53, 13);
						txtFTPPassword.Location = new System.Drawing.Point(134, 128);		txtFTPPassword.Size = new System.Drawing.Size(120, 20);
						lblFTPAccountGroup.Location = new System.Drawing.Point(18, 168);	lblFTPAccountGroup.Size = new System.Drawing.Size(36, 13);
						txtFTPAccountGroup.Location = new System.Drawing.Point(134, 165);	txtFTPAccountGroup.Size = new System.Drawing.Size(120, 20);
						lblKey.Location = new System.Drawing.Point(18, 204);				lblKey.Size = new System.Drawing.Size(111, 25); lblKey.AutoSize = false;
						txtEKey.Location = new System.Drawing.Point(134, 201);				txtEKey.Size = new System.Drawing.Size(120, 20);
						txtKey.Location = new System.Drawing.Point(134, 201);				txtKey.Size = new System.Drawing.Size(120, 20);
						rbAsciiFormat.Location = new System.Drawing.Point(21, 238);			rbHexFormat.Location = new System.Drawing.Point(93, 238);
						btnAdvanced.Location = new System.Drawing.Point(163, 234);			btnAdvanced.Size = new System.Drawing.Size(91, 25);
						lblSQLServerName.Location = new System.Drawing.Point(4, 29);		lblSQLServerName.Size = new System.Drawing.Size(96, 28);	lblSQLServerName.AutoSize = false;
						cmbListofInstances.Location = new System.Drawing.Point(102, 26);	cmbListofInstances.Size = new System.Drawing.Size(307, 21);  
						rbUseWindowsAuthendication.Location = new System.Drawing.Point(102, 60);
						rbUseSQLAuthendication.Location = new System.Drawing.Point(273, 60);
						lblSQLUsername.Location = new System.Drawing.Point(4, 96);			lblSQLUsername.Size = new System.Drawing.Size(96, 24);		lblSQLUsername.AutoSize = false;
						txtSQLUsername.Location = new System.Drawing.Point(102, 93);		txtSQLUsername.Size = new System.Drawing.Size(307, 20);
						lblSQLPassword.Location = new System.Drawing.Point(4, 132);			lblSQLPassword.Size = new System.Drawing.Size(96, 25);		lblSQLPassword.AutoSize = false;
						txtSQLPassword.Location = new System.Drawing.Point(102, 129);		txtSQLPassword.Size = new System.Drawing.Size(307, 20);
						lblSQLDatabase.Location = new System.Drawing.Point(4, 168);			lblSQLDatabase.Size = new System.Drawing.Size(96, 26);		lblSQLDatabase.AutoSize = false;
						txtSQLDatabase.Location = new System.Drawing.Point(102, 165);		txtSQLDatabase.Size = new System.Drawing.Size(307, 20);
						lblSQLDataFilePath.Location = new System.Drawing.Point(4, 203);		lblSQLDataFilePath.Size = new System.Drawing.Size(96, 49);	lblSQLDataFilePath.AutoSize = false;
						txtSQLDataFilePath.Location = new System.Drawing.Point(102, 200);	txtSQLDataFilePath.Size = new System.Drawing.Size(307, 55);
                        break;

					// Every value here equals the French (Canadian) branch, including lblDB at x =
					// 18.
					case ("Spanish (Spanish)"):
						btnWebBrowseKey.Location = new System.Drawing.Point(408, 150);		btnWebBrowseKey.Size = new System.Drawing.Size(217, 22);
						lblDB.Location = new System.Drawing.Point(18, 12);
						rbAccess.Location = new System.Drawing.Point(131, 10); 
						rbSQL.Location = new System.Drawing.Point(197, 10);	
						lblFTPURL.Location = new System.Drawing.Point(18, 30);				lblFTPURL.Size = new System.Drawing.Size(63, 13);
						txtFTPURL.Location = new System.Drawing.Point(134, 27);				txtFTPURL.Size = new System.Drawing.Size(120, 20);
						lblFTPPort.Location = new System.Drawing.Point(18, 63);				lblFTPPort.Size = new System.Drawing.Size(60, 13);
						txtFTPPort.Location = new System.Drawing.Point(134, 60);			txtFTPPort.Size = new System.Drawing.Size(120, 20);
						lblUser.Location = new System.Drawing.Point(18, 96);				lblUser.Size = new System.Drawing.Size(33, 13);
						txtFTPUser.Location = new System.Drawing.Point(134, 94);			txtFTPUser.Size = new System.Drawing.Size(120, 20);
						lblPassword.Location = new System.Drawing.Point(18, 131);			lblPassword.Size = new System.Drawing.Size(53, 13);
						txtFTPPassword.Location = new System.Drawing.Point(134, 128);		txtFTPPassword.Size = new System.Drawing.Size(120, 20);
						lblFTPAccountGroup.Location = new System.Drawing.Point(18, 168);	lblFTPAccountGroup.Size = new System.Drawing.Size(36, 13);
						txtFTPAccountGroup.Location = new System.Drawing.Point(134, 165);	txtFTPAccountGroup.Size = new System.Drawing.Size(120, 20);
						lblKey.Location = new System.Drawing.Point(18, 204);				lblKey.Size = new System.Drawing.Size(111, 25); lblKey.AutoSize = false;
						txtEKey.Location = new System.Drawing.Point(134, 201);				txtEKey.Size = new System.Drawing.Size(120, 20);
						txtKey.Location = new System.Drawing.Point(134, 201);				txtKey.Size = new System.Drawing.Size(120, 20);
						rbAsciiFormat.Location = new System.Drawing.Point(21, 238);			rbHexFormat.Location = new System.Drawing.Point(93, 238);
						btnAdvanced.Location = new System.Drawing.Point(163, 234);			btnAdvanced.Size = new System.Drawing.Size(91, 25);
						lblSQLServerName.Location = new System.Drawing.Point(4, 29);		lblSQLServerName.Size = new System.Drawing.Size(96, 28);	lblSQLServerName.AutoSize = false;
						cmbListofInstances.Location = new System.Drawing.Point(102, 26);	cmbListofInstances.Size = new System.Drawing.Size(307, 21);  
						rbUseWindowsAuthendication.Location = new System.Drawing.Point(102, 60);
						rbUseSQLAuthendication.Location = new System.Drawing.Point(273, 60);
						lblSQLUsername.Location = new System.Drawing.Point(4, 96);			lblSQLUsername.Size = new System.Drawing.Size(96, 24);		lblSQLUsername.AutoSize = false;
						txtSQLUsername.Location = new System.Drawing.Point(102, 93);		txtSQLUsername.Size = new System.Drawing.Size(307, 20);
						lblSQLPassword.Location = new System.Drawing.Point(4, 132);			lblSQLPassword.Size = new System.Drawing.Size(96, 25);		lblSQLPassword.AutoSize = false;
						txtSQLPassword.Location = new System.Drawing.Point(102, 129);		txtSQLPassword.Size = new System.Drawing.Size(307, 20);
						lblSQLDatabase.Location = new System.Drawing.Point(4, 168);			lblSQLDatabase.Size = new System.Drawing.Size(96, 26);		lblSQLDatabase.AutoSize = false;
						txtSQLDatabase.Location = new System.Drawing.Point(102, 165);		txtSQLDatabase.Size = new System.Drawing.Size(307, 20);
						lblSQLDataFilePath.Location = new System.Drawing.Point(4, 203);		lblSQLDataFilePath.Size = new System.Drawing.Size(96, 49);	lblSQLDataFilePath.AutoSize = false;
						txtSQLDataFilePath.Location = new System.Drawing.Point(102, 200);	txtSQLDataFilePath.Size = new System.Drawing.Size(307, 55);
                        break;

					// Every value here equals the German branch, including lblDB at x = 58.
					case ("Swedish"):
						btnWebBrowseKey.Location = new System.Drawing.Point(408, 150);		btnWebBrowseKey.Size = new System.Drawing.Size(217, 22);
						lblDB.Location = new System.Drawing.Point(58, 12);
						rbAccess.Location = new System.Drawing.Point(131, 10); 
						rbSQL.Location = new System.Drawing.Point(197, 10);	
						lblFTPURL.Location = new System.Drawing.Point(18, 30);				lblFTPURL.Size = new System.Drawing.Size(63, 13);
						txtFTPURL.Location = new System.Drawing.Point(134, 27);				txtFTPURL.Size = new System.Drawing.Size(120, 20);
						lblFTPPort.Location = new System.Drawing.Point(18, 63);				lblFTPPort.Size = new System.Drawing.Size(60, 13);
						txtFTPPort.Location = new System.Drawing.Point(134, 60);			txtFTPPort.Size = new System.Drawing.Size(120, 20);
						lblUser.Location = new System.Drawing.Point(18, 96);				lblUser.Size = new System.Drawing.Size(33, 13);
						txtFTPUser.Location = new System.Drawing.Point(134, 94);			txtFTPUser.Size = new System.Drawing.Size(120, 20);
						lblPassword.Location = new System.Drawing.Point(18, 131);			lblPassword.Size = new System.Drawing.Size(53, 13);
						txtFTPPassword.Location = new System.Drawing.Point(134, 128);		txtFTPPassword.Size = new System.Drawing.Size(120, 20);
						lblFTPAccountGroup.Location = new System.Drawing.Point(18, 168);	lblFTPAccountGroup.Size = new System.Drawing.Size(36, 13);
						txtFTPAccountGroup.Location = new System.Drawing.Point(134, 165);	txtFTPAccountGroup.Size = new System.Drawing.Size(120, 20);
						lblKey.Location = new System.Drawing.Point(18, 204);				lblKey.Size = new System.Drawing.Size(111, 25); lblKey.AutoSize = false;
						txtEKey.Location = new System.Drawing.Point(134, 201);				txtEKey.Size = new System.Drawing.Size(120, 20);
						txtKey.Location = new System.Drawing.Point(134, 201);				txtKey.Size = new System.Drawing.Size(120, 20);
						rbAsciiFormat.Location = new System.Drawing.Point(21, 238);			rbHexFormat.Location = new System.Drawing.Point(93, 238);
						btnAdvanced.Location = new System.Drawing.Point(163, 234);			btnAdvanced.Size = new System.Drawing.Size(91, 25);
						lblSQLServerName.Location = new System.Drawing.Point(4, 29);		lblSQLServerName.Size = new System.Drawing.Size(96, 28);	lblSQLServerName.AutoSize = false;
						cmbListofInstances.Location = new System.Drawing.Point(102, 26);	cmbListofInstances.Size = new System.Drawing.Size(307, 21);  
						rbUseWindowsAuthendication.Location = new System.Drawing.Point(102, 60);
						rbUseSQLAuthendication.Location = new System.Drawing.Point(273, 60);
						lblSQLUsername.Location = new System.Drawing.Point(4, 96);			lblSQLUsername.Size = new System.Drawing.Size(96, 24);		lblSQLUsername.AutoSize = false;
						txtSQLUsername.Location = new System.Drawing.Point(102, 93);		txtSQLUsername.Size = new System.Drawing.Size(307, 20);
						lblSQLPassword.Location = new System.Drawing.Point(4, 132);			lblSQLPassword.Size = new System.Drawing.Size(96, 25);		lblSQLPassword.AutoSize = false;
						txtSQLPassword.Location = new System.Drawing.Point(102, 129);		txtSQLPassword.Size = new System.Drawing.Size(307, 20);
						lblSQLDatabase.Location = new System.Drawing.Point(4, 168);			lblSQLDatabase.Size = new System.Drawing.Size(96, 26);		lblSQLDatabase.AutoSize = false;
						txtSQLDatabase.Location = new System.Drawing.Point(102, 165);		txtSQLDatabase.Size = new System.Drawing.Size(307, 20);
						lblSQLDataFilePath.Location = new System.Drawing.Point(4, 203);		lblSQLDataFilePath.Size = new System.Drawing.Size(96, 49);	lblSQLDataFilePath.AutoSize = false;
						txtSQLDataFilePath.Location = new System.Drawing.Point(102, 200);	txtSQLDataFilePath.Size = new System.Drawing.Size(307, 55);
                        break;
				}

				// This check runs after every branch and also when no case matched. Any name other
				// than the exact string "English US", including an unknown or null one, moves
				// lblClientSQLVersion to (270, 12); for "English US" the label keeps its current
				// position.
				if(sCulture != "English US")
					lblClientSQLVersion.Location = new System.Drawing.Point(270, 12);

			}
			catch(Exception excp)
			{
				// The exception message is prefixed with the method name and passed to
				// rbManager.WriteLog along with 0. Nothing is rethrown, so the caller is not told
				// the layout stopped, and every control set before the failing line keeps its new
				// value.
				rbManager.WriteLog("Excp(SetLocation()) : " + excp.Message, 0);
			}
		}
	}
}
