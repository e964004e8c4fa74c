namespace Update_700P
{
    public enum UpdateEvent
    {
        Event_Starting = 0,			///< event: started
	    Event_Erasing_Main,			///< event: clear main memory
	    Event_Erasing_Boot,			///< event: clear bootloader memory
	    Event_Erasing_Data,			///< event: clear data memory
	    Event_Writing_Main,			///< event: writing main flash
	    Event_Writing_Boot,			///< event: writing bootloader
	    Event_Writing_Data,			///< event: writing data flash
        Event_Finishing				///< event: complete update with reset device (optinal)
    }
}
