namespace ZENRATOR.Network
{
    class NetworkRequestResult {
        private bool _result;
        public bool Result {
            get { return _result; }
            // Setting true resets Error to NO_ERROR, and setting false leaves Error as it is, so
            // set Error after Result.
            set {
                if(_result != value) {
                    _result = value;
                    if(_result)
                        Error = NetworkError.NO_ERROR;
                }
            }
        }

        public WELTEZAXml ReplyXml { get; set; }
        public byte[] ReplyBuffer { get; set; }

        public NetworkError Error { get; set; }

        public NetworkRequestResult() {
            Result = false;
            ReplyXml = null;
            ReplyBuffer = null;
            Error = NetworkError.NOT_SET_RESULT;
        }

        public WELTEZARequestResult ToWELTEZARequestResult() {
            // A failed result gives an empty WELTEZARequestResult; a successful one needs ReplyXml
            // set.
            if(!_result) return new WELTEZARequestResult();
            return new WELTEZARequestResult(ReplyXml.ActionContent, ReplyBuffer);
        }
    }
}
