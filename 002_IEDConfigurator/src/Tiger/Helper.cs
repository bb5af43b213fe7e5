/*
 * Flattens an exception and its InnerException chain into one message, skipping empty messages;
 * "A" then "B" gives "A\n\nB".
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.Utility.Logging;
using DRAVEVIO.PCM.PCMInterfaces;


namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
	public class Helper
	{
		public static string GetInnerErrors(Exception exception)
		{
			string errorMsg="";
			while(exception!=null)
			{
				if(errorMsg.Equals("") && (!exception.Message.Equals("")))
					errorMsg=exception.Message+"\n";
				else if(!exception.Message.Equals(""))
					errorMsg=errorMsg+"\n"+exception.Message;
				exception =exception.InnerException;
			}
			return errorMsg;
		}
	}
	
}
