/*
 * Builds the JSON request body for a mail API call and reads back the response. Comma-separated
 * recipient and header strings are split and written as arrays of objects into the shared
 * requestJson writer. Scalar helpers skip empty values unless forced, and the change-tracking
 * helpers write a member only when the message reports that key as changed. ParseResponseAsync
 * replaces responseJson's contents with a parse tree of the latest response body.
 */
using System;
using System.Threading.Tasks;

namespace GraphMail {
  internal sealed partial class GraphMailClient : AsyncHttpEngine, IMailClient, IConfigurable {
    /// <summary>
    /// When shouldSync is false, the caller must already have an array open.
    /// </summary>
    private async Task WriteAddressesAsync(string input, bool shouldSync) {
      if (shouldSync) {
        await requestJson.OpenArrayAsync();
      }
      string[] parts = MailUtils.SplitList(input, ",", true);
      for (int index = 0; index < parts.Length; index++) {
        await requestJson.OpenObjectAsync();
        await requestJson.WriteNameAsync("emailAddress");
        await requestJson.OpenObjectAsync();
        if (addressFormat == 0) {
          int separatorIndex = parts[index].IndexOf("\" ", StringComparison.Ordinal);
          string displayName = "";
          string address = "";
          if (separatorIndex > 0) {
            displayName = MailUtils.SubstringRange(parts[index], 1, separatorIndex);
            address = MailUtils.SubstringFrom(parts[index], separatorIndex + 2);
          }
          else {
            address = parts[index];
          }
          // An entry without a quoted name leaves displayName empty, and WriteStringAsync then
          // omits the name member.
          await WriteStringAsync(requestJson, "name", displayName);
          await WriteStringAsync(requestJson, "address", address);
        }
        else {
          await WriteStringAsync(requestJson, "address", parts[index]);
        }
        await requestJson.CloseObjectAsync();
        await requestJson.CloseObjectAsync();
      }
      if (shouldSync) {
        await requestJson.CloseArrayAsync();
      }
    }

    private async Task WriteHeaderArrayAsync(string input) {
      await requestJson.OpenArrayAsync();
      string[] parts = MailUtils.SplitList(input, ",", true);
      for (int index = 0; index < parts.Length; index++) {
        // Entries that do not split into exactly two pieces are skipped without any error.
        string[] pair = MailUtils.SplitList(parts[index], ":", true);
        if (pair.Length != 2)
          continue;
        string headerName = pair[0];
        // Names that do not start with "x-", in any case, are given the prefix.
        if (!headerName.StartsWith("x-", StringComparison.OrdinalIgnoreCase)) headerName = "x-" + headerName;
        await requestJson.OpenObjectAsync();
        await WriteStringAsync(requestJson, "name", headerName);
        await WriteStringAsync(requestJson, "value", pair[1]);
        await requestJson.CloseObjectAsync();
      }
      await requestJson.CloseArrayAsync();
    }

    private async Task ParseResponseAsync() {
      // The reset clears the tree from any earlier response before new input is added.
      await responseJson.ResetAsync();
      responseJson.SetBuildTree(true);
      responseJson.SetParseOption(3);
      responseJson.AddInput(MailUtils.DecodeUtf8(GetResponseBody()));
      await responseJson.ParseAsync();
    }

    private async Task WriteBoolAsync(AsyncJsonDocument store, string key, bool flag) {
      await store.WriteMemberAsync(key, flag.ToString(), JsonDocument.ValueBoolean);
    }

    private async Task WriteIntAsync(AsyncJsonDocument store, string key, int count) {
      await store.WriteMemberAsync(key, count.ToString(), 3);
    }

    private async Task WriteStringAsync(AsyncJsonDocument store, string key, string tag) {
      // The 2 is passed through as the member's type code.
      await WriteValueAsync(store, key, tag, 2, false);
    }

    private async Task WriteValueAsync(AsyncJsonDocument store, string key, string value, int limit, bool forceSend) {
      // An empty value is written only when forceSend is true.
      if (forceSend || !MailUtils.IsNullOrEmpty(value)) {
        await store.WriteMemberAsync(key, value, limit);
      }
    }

    private async Task WriteAddressListAsync(AsyncJsonDocument store, string key, string value) {
      await WriteAddressPropertyAsync(store, key, value, false, true);
    }

    /// <summary>
    /// The member name goes to store, but WriteHeaderArrayAsync writes the array to requestJson.
    /// </summary>
    private async Task WriteHeaderPropertyAsync(AsyncJsonDocument store, string key, string name) {
      if (!MailUtils.IsNullOrEmpty(name)) {
        await store.WriteNameAsync(key);
        await WriteHeaderArrayAsync(name);
      }
    }

    private async Task WriteAddressPropertyAsync(AsyncJsonDocument store, string key, string name, bool skipCheck, bool recursive) {
      // With skipCheck true, the name is written even for empty input, and recursive decides
      // whether the addresses are wrapped in an array.
      if (skipCheck || !MailUtils.IsNullOrEmpty(name)) {
        await store.WriteNameAsync(key);
        await WriteAddressesAsync(name, recursive);
      }
    }

    private async Task WriteChangedBoolAsync(AsyncJsonDocument store, AsyncMailMessage validator, string key, bool includeCount) {
      // The key serves both as the change-tracking name and as the JSON member name.
      if (validator.IsChanged(key)) {
        await WriteValueAsync(store, key, includeCount.ToString(), 4, true);
      }
    }

    private async Task WriteChangedIntAsync(AsyncJsonDocument store, AsyncMailMessage validator, string key, int count) {
      if (validator.IsChanged(key)) {
        await WriteValueAsync(store, key, count.ToString(), 3, true);
      }
    }
  }
}
