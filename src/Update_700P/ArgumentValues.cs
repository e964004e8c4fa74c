namespace Update_700P
{
    public struct ArgumentValues
    {
        public string fileName;
        public string comPort;
        public bool   automaticEnabled;       // start update automatically
        public bool   repeatingEnabled;       // repeate updating single devices (automaticEnabled has to be true)
    }

}
