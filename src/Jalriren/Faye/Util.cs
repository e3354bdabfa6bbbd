/*
 * Converts integers to text in a given base, using digits and then lowercase letters. Error splits
 * colon-separated error text into a code, parameters and a message.
 */
using System;
using System.Text;

namespace Jalriren.Faye {
	public class Util {
		public static string IntToN(int a, int sp) {
			return ByteToN (BitConverter.GetBytes (a), sp);
		}

		public static string ByteToN(byte[] b, int sp) {
			// The first four bytes are read as unsigned, so -1 becomes 4294967295 before
			// conversion.
			long a = BitConverter.ToUInt32 (b, 0);

			long num = a;
			char[] chars = getChar (sp);
			string chr=string.Empty;
			long t=0;
			while(true)
			{
				// Digits are prepended: 255 in base 16 gives f, then num becomes 15, so the result
				// is ff.
				if(num<sp)
				{
					chr=chars[num]+chr;
					break;
				}
				t=num%sp;
				num=num/sp;
				chr=chars[t]+chr;
			}
			return chr;
		}

		public static char[] getChar(int count) {
			char[] str = new char[count];

			for(int i=0;i<10 && i<count;i++) {
				str[i] = (char)('0' + (ushort)i);
			}

			if (count > 10) {
				for(int i=0;i<count - 10;i++) {
					str[i + 10] = (char)('a' + (ushort)i);
				}
			}

			return str;
		}
	}

	public class Error {
		private int code;
		private string[] param;
		private string message;
		public Error(string raw_message) {
			// At least three colon-separated parts are needed; "3:a,b:msg" gives code 3,
			// parameters a and b, and message msg.
			string[] ary = raw_message.Split(':');
			code = Convert.ToInt32 (ary [0]);
			param = ary [1].Split(',');
			message = ary [2];
		}

		public override string ToString() {
			return code + ":" + string.Join (",", param) + ":" + message;
		}
	}
}
