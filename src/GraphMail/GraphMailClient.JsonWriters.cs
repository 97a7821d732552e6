using System;
using System.Threading.Tasks;

namespace GraphMail {
  internal sealed partial class GraphMailClient : Logger, IMailClient, IConfigurable {
    private async Task WriteAddressListAsync(string input, bool shouldSync) {
      // Only when asked does this method open and close the enclosing list, so callers can nest it
      // inside a list they already opened.
      if (shouldSync) {
        await primaryHttp.OpenArrayAsync();
      }
      // Entries are split on commas, so a display name that itself holds a comma is cut into two
      // entries.
      string[] parts = StringHelper.SplitList(input, ",", true);
      for (int index = 0; index < parts.Length; index++) {
        await primaryHttp.OpenObjectAsync();
        await primaryHttp.WriteNameAsync("emailAddress");
        await primaryHttp.OpenObjectAsync();
        if (nameFormat == 0) {
          // Splits at the first quote-then-space; index 0 does not count, so an entry without such
          // a separator is taken whole as the address.
          int separatorIndex = parts[index].IndexOf("\" ", StringComparison.Ordinal);
          string displayName = "";
          string address = "";
          if (separatorIndex > 0) {
            displayName = StringHelper.SubstringBetween(parts[index], 1, separatorIndex);
            address = StringHelper.SubstringFrom(parts[index], separatorIndex + 2);
          }
          else {
            address = parts[index];
          }
          await o(primaryHttp, "name", displayName);
          await o(primaryHttp, "address", address);
        }
        else {
          await o(primaryHttp, "address", parts[index]);
        }
        // Two closes match the two opens at the start of the loop body.
        await primaryHttp.CloseObjectAsync();
        await primaryHttp.CloseObjectAsync();
      }
      if (shouldSync) {
        await primaryHttp.CloseArrayAsync();
      }
    }

    private async Task DeleteItemAsync(string input) {
      await primaryHttp.OpenArrayAsync();
      string[] parts = StringHelper.SplitList(input, ",", true);
      for (int index = 0; index < parts.Length; index++) {
        // Entries that do not split into exactly one name and one value are dropped without error.
        string[] pair = StringHelper.SplitList(parts[index], ":", true);
        if (pair.Length != 2)
          continue;
        string headerName = pair[0];
        // Names that do not start with "x-", in any case, are given the prefix.
        if (!headerName.StartsWith("x-", StringComparison.OrdinalIgnoreCase)) headerName = "x-" + headerName;
        await primaryHttp.OpenObjectAsync();
        await o(primaryHttp, "name", headerName);
        await o(primaryHttp, "value", pair[1]);
        await primaryHttp.CloseObjectAsync();
      }
      await primaryHttp.CloseArrayAsync();
    }

    private async Task ConfigureClientAsync() {
      await secondaryHttp.ResetAsync();
      secondaryHttp.s(true);
      secondaryHttp.A(3);
      secondaryHttp.j(StringHelper.BytesToString(sn()));
      await secondaryHttp.ParseAsync();
    }

    private async Task SendFlagAsync(ContactStore store, string key, bool flag) {
      await store.WriteMemberAsync(key, flag.ToString(), 4);
    }

    private async Task SendCountAsync(ContactStore store, string key, int count) {
      await store.WriteMemberAsync(key, count.ToString(), 3);
    }

    private async Task SubmitAsync(ContactStore store, string key, string tag) {
      await S(store, key, tag, 2, false);
    }

    private async Task ConditionalLookupAsync(ContactStore store, string key, string value, int limit, bool forceSend) {
      // An empty value is written only when the caller forces it.
      if (forceSend || !StringHelper.IsNullOrEmpty(value)) {
        await store.WriteMemberAsync(key, value, limit);
      }
    }

    private async Task GroupUpdateAsync(ContactStore store, string key, string value) {
      await g(store, key, value, false, true);
    }

    private async Task SaveIfNotEmptyAsync(ContactStore store, string key, string name) {
      // Nothing, not even the key, is written for an empty name.
      if (!StringHelper.IsNullOrEmpty(name)) {
        await store.WriteNameAsync(key);
        await DeleteItemAsync(name);
      }
    }

    private async Task DeleteAndFlushAsync(ContactStore store, string key, string name, bool skipCheck, bool recursive) {
      if (skipCheck || !StringHelper.IsNullOrEmpty(name)) {
        await store.WriteNameAsync(key);
        await SaveDraftAsync(name, recursive);
      }
    }

    private async Task ConditionalSendAsync(ContactStore store, AttachmentLoader validator, string key, bool includeCount) {
      if (validator.O(key)) {
        await S(store, key, includeCount.ToString(), 4, true);
      }
    }

    private async Task ConditionalSendRetryAsync(ContactStore store, AttachmentLoader validator, string key, int count) {
      if (validator.O(key)) {
        await S(store, key, count.ToString(), 3, true);
      }
    }
  }
}
