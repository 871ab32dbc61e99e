/*
 * Runs a line-based text console over an instrument connection. Each exchange first sends blank
 * line endings and waits for the command prompt, then writes the command and reads the reply. Send
 * gathers reply lines up to the next prompt. SendBinaryResponseCommand checks the echo, then
 * gathers raw bytes up to an end marker. SendBackgroundCommand passes parsed background records to
 * a callback and then returns the trailing text. Every public method locks on the connection
 * object for the whole exchange, so calls made through them on the same connection run one after
 * another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using L200XLibrary.Interfaces;
using L200XLibrary.Models;

namespace L200XLibrary.Implementations {
    public class CommandSender : ICommandSender {
        #region Fields
        private IDataRecordParser _dataRecordParser;
        #endregion
        #region temp Options
        private string _lineEnding = "\r";
        /// <summary>
        /// GetPrompt reads at most this many lines, and it counts as success only when the prompt
        /// shows up within them.
        /// </summary>
        private int _searchForPromptMaxLines = 4;
        #endregion

        #region Constructors
        public CommandSender(IDataRecordParser dataRecordParser) { _dataRecordParser = dataRecordParser; }
        #endregion

        #region Methods
        #region Public
        public List<string> Send(IInstrumentConnection connection, string command, int limitResponseLines = int.MaxValue) {
            List<string> response;
            lock (connection) {
                if (!GetPrompt(connection))
                    throw new Exception("Command Prompt was not found.");
                connection.Write(command + _lineEnding + _lineEnding);
                // Discards one line, the echoed command. Reading then stops at the first line
                // containing the prompt, which is left out, or after limitResponseLines lines.
                connection.ReadLine();
                response = ReadStringsUntilToken(connection, L200XConfigurationSettings.CommandPrompt, limitResponseLines);
            }
            return response;
        }

        /// <summary>
        /// Resends the command up to 3 times until the instrument echoes it exactly, and throws if
        /// it never does; then collects raw bytes up to the "[END" marker, which is excluded from
        /// the result.
        /// </summary>
        public byte[] SendBinaryResponseCommand(IInstrumentConnection connection, string command) {
            byte[] response;
            lock (connection) {
                var line = "";
                // Each pass waits for the prompt and writes the command, then the iterator reads
                // one trimmed line and counts the try. For example, tries 0 leads to a write, a
                // read and tries 1; a matching echo ends the loop, and at most three writes are
                // made.
                for (var tries = 0; !line.Equals(command) && tries < 3; line = connection.ReadLine().Trim(), tries++) {
                    if (!GetPrompt(connection))
                        throw new Exception("Command Prompt was not found.");
                    connection.Write(command + _lineEnding + _lineEnding);
                }
                if (!line.Equals(command))
                    throw new Exception("Command echo was not found.");
                var endBytes = "[END".Select(c => (byte)c).ToList();
                response = ReadBytesUntilToken(connection, endBytes, int.MaxValue);
            }
            return response;
        }

        public List<string> SendBackgroundCommand(IInstrumentConnection connection, int numMeasurements, 
            Action<L200XBackgroundScatterModel> executeOnNewRecord, Action<List<string>> executeOnComplete) {
            var response = "";
            lock (connection) {
                if (!GetPrompt(connection))
                    throw new Exception("Command Prompt was not found.");
                connection.Write($"zs {numMeasurements}{_lineEnding}{_lineEnding}");
                connection.ReadLine();
                L200XBackgroundScatterModel model;
                // Reads exactly 20 records whatever numMeasurements is. Lines up to the one
                // containing "{" are dropped, then the lines before the one containing "}" are
                // joined without separators and parsed.
                for (var i = 0; i < 20; i++) {
                    ReadStringsUntilToken(connection, "{", int.MaxValue);
                    model = _dataRecordParser.ParseBackgroundRecord(string.Join("", ReadStringsUntilToken(connection, "}", int.MaxValue).ToArray()));
                    executeOnNewRecord(model);
                }
                // The rest is read up to the "Save this background" text, which is left out, then
                // decoded as ASCII and split on CRLF. executeOnComplete runs while the lock is
                // still held.
                var endBytes = "Save this background".Select(c => (byte)c).ToList();
                var bytes = ReadBytesUntilToken(connection, endBytes, int.MaxValue);
                response = System.Text.Encoding.ASCII.GetString(bytes);
                executeOnComplete(response.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList());
            }
            return response.Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
        }
        #endregion

        #region Private
        /// <summary>
        /// Returns true when the prompt appears within _searchForPromptMaxLines lines. With 4
        /// allowed, a prompt on the fourth line leaves 3 collected lines, and 3 &lt; 4 gives true;
        /// no prompt leaves 4 lines and gives false. A first TimeoutException leads to one more
        /// wake-up and read, and a second one propagates.
        /// </summary>
        public bool GetPrompt(IInstrumentConnection connection) {
            connection.Write(_lineEnding + _lineEnding);
            List<string> response;
            try {
                response = ReadStringsUntilToken(connection, L200XConfigurationSettings.CommandPrompt, _searchForPromptMaxLines);
            }
            catch (TimeoutException) {
                connection.Write(_lineEnding + _lineEnding);
                response = ReadStringsUntilToken(connection, L200XConfigurationSettings.CommandPrompt, _searchForPromptMaxLines);
            }
            Thread.Sleep(50);
            return response.Count < _searchForPromptMaxLines;
        }
        #region Read Helpers
        /// <summary>
        /// The token line is consumed but not returned. Callers use the returned count to tell a
        /// found token from hitting maxLines.
        /// </summary>
        private List<string> ReadStringsUntilToken(IInstrumentConnection connection, string token, int maxLines) {
            var response = new List<string>();
            {
                string line;
                for (var i = 0; i < maxLines; i++) {
                    line = connection.ReadLine();
                    if (line.Contains(token))
                        break;
                    response.Add(line);
                }
            }
            return response;
        }

        /// <summary>
        /// The marker test runs before the new byte is stored, so the byte read just after a
        /// complete marker is consumed and dropped. Take then trims the marker's length off the
        /// end, and if fewer bytes than that were collected, the result is empty.
        /// </summary>
        private byte[] ReadBytesUntilToken(IInstrumentConnection connection, List<byte> endSquence, int maxBytes) {
            var response = new List<byte>();
            var responseChars = new byte[1];
            for (var i = 0; i < maxBytes; i++) {
                if (connection.Read(responseChars, 0, 1) != 1)
                    break;
                if (response.Count >= endSquence.Count &&
                    response.Skip(response.Count - endSquence.Count).ToArray().SequenceEqual(endSquence))
                    break;
                response.Add(responseChars[0]);
            }
            return response.Take(response.Count - endSquence.Count).ToArray();
        }
        #endregion
        #endregion
        #endregion
    }
}
