/*
 * Holds three strings that start empty rather than null, and ClearTexts puts all three back to
 * empty.
 */
namespace GraphMail {
	internal sealed class ThreeTextHolder : DataRecord {

		public void ClearTexts() {
			firstText = "";
			secondText = "";
			thirdText = "";
		}

		/// <summary>
		/// Setters store the value as given, so passing null replaces the empty default with null.
		/// </summary>
		public void SetFirstText(string value) {
			firstText = value;
		}

		public void SetSecondText(string value) {
			secondText = value;
		}

		public void SetThirdText(string value) {
			thirdText = value;
		}

		public string GetFirstText() {
			return firstText;
		}

		public string GetSecondText() {
			return secondText;
		}

		public string GetThirdText() {
			return thirdText;
		}

		private string firstText = "";
		private string secondText = "";
		private string thirdText = "";

	}

}
