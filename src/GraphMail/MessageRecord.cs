/*
 * Carries one message's string fields, an integer tag and two ItemList collections as a plain
 * record that setters fill and getters read.
 */
using System.Collections.Generic;
namespace GraphMail {
	internal sealed class MessageRecord : DataRecord {

		public void SetKey(string value) {
			key = value;
		}

		public void SetLabel(string value) {
			label = value;
		}

		public void SetOrigin(string value) {
			origin = value;
		}

		public void SetTarget(string value) {
			target = value;
		}

		public void SetStamp(string value) {
			stamp = value;
		}

		public void SetTag(int value) {
			tag = value;
		}

		public void SetSummary(string value) {
			summary = value;
		}

		public void SetNote(string value) {
			note = value;
		}

		public void SetRemark(string value) {
			remark = value;
		}

		public void SetDetail(string value) {
			detail = value;
		}

		public void SetComment(string value) {
			comment = value;
		}

		public void SetExtra(string value) {
			extra = value;
		}

		/// <summary>
		/// Builds a fresh ItemList and adds the given entries to it, so the record never keeps the
		/// caller's list instance, and later Add or Remove calls on that instance do not reach the
		/// record.
		/// </summary>
		public void SetItems(ItemList value) {
			items = new ItemList();
			items.AddRange(value);
		}

		/// <summary>
		/// Uses the same copy-into-a-new-list step as SetItems, applied to children.
		/// </summary>
		public void SetChildren(ItemList value) {
			children = new ItemList();
			children.AddRange(value);
		}

		public string GetKey() {
			return key;
		}

		public string GetLabel() {
			return label;
		}

		public string GetOrigin() {
			return origin;
		}

		public string GetTarget() {
			return target;
		}

		public string GetStamp() {
			return stamp;
		}

		public string GetSummary() {
			return summary;
		}

		public int GetTag() {
			return tag;
		}

		public string GetNote() {
			return note;
		}

		public string GetRemark() {
			return remark;
		}

		public string GetDetail() {
			return detail;
		}

		public string GetComment() {
			return comment;
		}

		public string GetExtra() {
			return extra;
		}

		/// <summary>
		/// Returns the stored list itself, so a caller's edits change the record. It is null until
		/// SetItems has been called.
		/// </summary>
		public ItemList GetItems() {
			return items;
		}

		public ItemList GetChildren() {
			return children;
		}

		private string key;
		private string label;
		private string origin;
		private string target;
		private string remark;
		private string summary;
		private string note;
		private string detail;
		private string comment;
		private string extra;
		private string stamp;
		/// <summary>
		/// Every field starts at its default: the strings and both lists are null and tag is 0.
		/// </summary>
		private int tag;
		private ItemList items;
		private ItemList children;

	}

}
