/*
 * Stores two strings that are set and read independently; both are null until their setters run.
 */
namespace GraphMail {
	internal sealed class TextPair : DataRecord {

		public void SetFirstValue(string value) {
			firstValue = value;
		}

		public void SetSecondValue(string value) {
			secondValue = value;
		}

		public string GetFirstValue() {
			return firstValue;
		}

		public string GetSecondValue() {
			return secondValue;
		}

		private string firstValue;
		private string secondValue;
	}

}
