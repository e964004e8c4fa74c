namespace SRec
{
    public enum SRecType
    {
        Type_S0 = 0,	// Header record (File name, copyright)
        Type_S1 = 1,	// Program data 16 bit addresses
        Type_S2 = 2,	// Program data 24 bit addresses
        Type_S3 = 3,	// Program data 32 bit addresses
        Type_S4 = 4,	// Reserved
        Type_S5 = 5,	// Number of preceeding S1,S2,S3 records starting after last S9,S8,S7 record
        Type_S6 = 6,    // Reserved
        Type_S7 = 7,    // Starting execution address (32 bit)
        Type_S8 = 8,    // Starting execution address (24 bit)
        Type_S9 = 9    // Starting execution address (16 bit)

    };
}
