namespace Update_700P
{
    public delegate void ButtonClickedHandler(object sender, MsgClickedArgs e);
}
