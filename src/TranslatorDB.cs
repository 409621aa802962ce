/*
 * Enumerations of message identifiers for audit tags, descaling messages, descaling button
 * captions and OFF messages. FormProg03Descaling passes the two descaling enums to
 * Translator.Translate and computes their values from received indexes, so inserting or moving
 * members there changes the texts it shows.
 */
namespace galneTra
{
    /// <summary>
    /// Each tag group starts at a multiple of ten and its sub-tags follow in sequence: TAGINDEX_VA1
    /// is 10 and TAGINDEX_VA1_104_103 is 12, while the CA3 group uses 60 to 64.
    /// </summary>
    public enum eMsgAudit
    {
        TAGINDEX_VA1= 10,
        TAGINDEX_VA1_102_101,
        TAGINDEX_VA1_104_103,
        
        TAGINDEX_VA2 = 30,
        TAGINDEX_VA2_202_201,
        TAGINDEX_VA2_204_203,

        TAGINDEX_VA3= 40,
        TAGINDEX_VA3_302_301,
        TAGINDEX_VA3_304_303,

        TAGINDEX_CA2 = 50,
        TAGINDEX_CA2_202_201,
        TAGINDEX_CA2_204_203,

        TAGINDEX_CA3 = 60,
        TAGINDEX_CA3_305_301,
        TAGINDEX_CA3_306_302,
        TAGINDEX_CA3_307_303,
        TAGINDEX_CA3_308_304,

        TAGINDEX_CA4 = 70,
        TAGINDEX_CA4_403_401,
        TAGINDEX_CA4_404_402,

        TAGINDEX_DA2 = 80,
        TAGINDEX_DA2_202_201,
        TAGINDEX_DA2_204_203,

        TAGINDEX_DA4 = 90, 
        TAGINDEX_DA4_401_402,

        TAGINDEX_DB2 = 100,
        TAGINDEX_DB2_202_201,
        TAGINDEX_DB2_204_203,

        TAGINDEX_DB4 = 110,
        TAGINDEX_DB4_401_402,

        TAGINDEX_TA2=120,
        TAGINDEX_TA2_202_201,
        TAGINDEX_TA2_204_203,

        TAGINDEX_PA3 = 130,
        TAGINDEX_PA3_301_302,
        TAGINDEX_PA3_303_304,

        TAGINDEX_PA4 = 140,
        TAGINDEX_PA4_401_402,
        TAGINDEX_PA4_403_404,

        TAGINDEX_PA7 = 150,
        TAGINDEX_PA7_705_706,
        TAGINDEX_PA7_707_708
    }

    public enum eMsgDescaling
    {
        /// <summary>
        /// The first three entries take values 0 to 2, so DESCALING001 is 3; the form adds 2 to a
        /// received message index, so 1 to 23 reach DESCALING001 to DESCALING023.
        /// </summary>
        DESCALING_TITLE,
        DESCALING_PLEASEWAIT,
        DESCALING_TIME_REMAIN,
        DESCALING001,    
        DESCALING002,    
        DESCALING003,    
        DESCALING004,    
        DESCALING005,    
        DESCALING006,    
        DESCALING007,    
        DESCALING008,    
        DESCALING009,    
        DESCALING010,    
        DESCALING011,    
        DESCALING012,    
        DESCALING013,    
        DESCALING014,    
        DESCALING015,    
        DESCALING016,    
        DESCALING017,    
        DESCALING018,    
        DESCALING019,    
        DESCALING020,    
        DESCALING021,    
        DESCALING022,    
        DESCALING023,    
    };

    public enum eMsgDescalingBtn
    {
        /// <summary>
        /// The form adds one to a received button index, so indexes 0 to 3 map to DONE through
        /// REPEAT.
        /// </summary>
        DESCALING_BUTTON_PRESS,
        DESCALING_BUTTON_DONE,
        DESCALING_BUTTON_CONTINUE,
        DESCALING_BUTTON_FINISH,
        DESCALING_BUTTON_REPEAT,
    };

    public enum eMsgOFF
    {
        /// <summary>
        /// Values count up from 1 whatever digits the names carry: OFF10 is 24 and OFF14A is 25.
        /// </summary>
        OFF1 = 1,
        OFF1A,
        OFF1B,
        OFF2,
        OFF2E,
        OFF2M,
        OFF3,
        OFF4,
        OFF5,
        OFF5A,
        OFF5B,
        OFF6A,
        OFF6B,
        OFF6C,
        OFF6D,
        OFF7,
        OFF8,
        OFF8A,
        OFF8B,
        OFF9,
        OFF9A,
        OFF9B,
        OFF9C,
        OFF10,
        OFF14A,
        OFF14B,
        OFF15,
        OFF15A,
        OFF15B,
        OFF16,
        OFF17A,
        OFF17B,
        OFF24A,
        OFF24B,
        OFF25A,
        OFF25B,
        OFF25C,
        OFF31,
        OFF32,
        OFF33,
        OFF34,
        OFF35,
        OFF50,
        OFF51,
        OFF52,
        OFF53,
    };
}
