namespace ZENRATOR.Network
{
    class RequestProgress {
        public int Percent { get; private set; }
        public string Message { get; private set; }

        /// <summary>
        /// Message stays null in this form.
        /// </summary>
        public RequestProgress(int percent) {
            Percent = percent;
        }

        public RequestProgress(int percent, string message) {
            Percent = percent;
            Message = message;
        }
    }
}
