namespace galneTra
{
    // EvaDtsFile.EvaDtsFileParseRes
    public enum deEvaDtsFileParseResult
    {
        deEvaDtsFileParseResult_RC_OK = EvaDtsFile.EvaDtsFileParseRes_OK,
    }

    // secondo indice degli array PA7 di EvaDtsFile (listino prezzi 1..4 della riga PA7)
    public enum enumEvaDtsFilePowerLevel
    {
        enumEvaDtsFilePowerLevel_HIGH = 0,
        enumEvaDtsFilePowerLevel_MED = 1,
        enumEvaDtsFilePowerLevel_LOW = 2,
        enumEvaDtsFilePowerLevel_NOPOWER = 3,
    }

    // terzo indice degli array PA705/PA706 di EvaDtsFile (mezzo di pagamento CA, DA, DB, TA della riga PA7)
    public enum enumEvaDtsFilePA705_PA706_type
    {
        enumEvaDtsFilePA705_PA706_type_Cash = 0,
        enumEvaDtsFilePA705_PA706_type_CL1 = 1,
        enumEvaDtsFilePA705_PA706_type_CL2 = 2,
        enumEvaDtsFilePA705_PA706_type_TA = 3,
    }

    // terzo indice degli array PA707/PA708 di EvaDtsFile
    public enum enumEvaDtsFilePA707_PA708_type
    {
        enumEvaDtsFilePA707_PA708_type_Cash = 0,
        enumEvaDtsFilePA707_PA708_type_CL1 = 1,
        enumEvaDtsFilePA707_PA708_type_CL2 = 2,
        enumEvaDtsFilePA707_PA708_type_TA = 3,
    }

    /// <summary>
    /// Tag dei nodi data audit del menu di programmazione: TAGINDEX_NODE_AUDITFIELD (4000) + la voce eMsgAudit
    /// del campo EVA-DTS mostrato, cosi' la selezione del nodo ne mostra la descrizione.
    /// </summary>
    public enum VMC_PRINT_TAGnum
    {
        LISTVIEW_CDA_VENDITE01 = 4000 + eMsgAudit.TAGINDEX_VA1,
        LISTVIEW_CDA_VENDITE21 = 4000 + eMsgAudit.TAGINDEX_VA1_102_101,
        LISTVIEW_CDA_VENDITE22 = 4000 + eMsgAudit.TAGINDEX_VA1_104_103,
        LISTVIEW_CDA_TESTVEND01 = 4000 + eMsgAudit.TAGINDEX_VA2_202_201,
        LISTVIEW_CDA_TESTVEND03 = 4000 + eMsgAudit.TAGINDEX_VA2_204_203,
        LISTVIEW_CDA_FREEVEND01 = 4000 + eMsgAudit.TAGINDEX_VA3_302_301,
        LISTVIEW_CDA_FREEVEND03 = 4000 + eMsgAudit.TAGINDEX_VA3_304_303,
        LISTVIEW_CDA_CASH01 = 4000 + eMsgAudit.TAGINDEX_CA2_202_201,
        LISTVIEW_CDA_CASH03 = 4000 + eMsgAudit.TAGINDEX_CA2_204_203,
        LISTVIEW_CDA_CASH_IO = 4000 + eMsgAudit.TAGINDEX_CA3_305_301,
        LISTVIEW_CDA_CASH_IO_2C = 4000 + eMsgAudit.TAGINDEX_CA3_306_302,
        LISTVIEW_CDA_CASH_IO_2T = 4000 + eMsgAudit.TAGINDEX_CA3_307_303,
        LISTVIEW_CDA_CASH_IO_BI = 4000 + eMsgAudit.TAGINDEX_CA3_308_304,
        LISTVIEW_CDA_CASH_OUT_AUTOM = 4000 + eMsgAudit.TAGINDEX_CA4_403_401,
        LISTVIEW_CDA_CASH_OUT_MANUAL = 4000 + eMsgAudit.TAGINDEX_CA4_404_402,
        LISTVIEW_CDA_VMCCASHLESS01P1 = 4000 + eMsgAudit.TAGINDEX_DA2_202_201,
        LISTVIEW_CDA_VMCCASHLESS02P1 = 4000 + eMsgAudit.TAGINDEX_DA2_204_203,
        LISTVIEW_CDA_CASHLESS1_RECHARGE = 4000 + eMsgAudit.TAGINDEX_DA4_401_402,
        LISTVIEW_CDA_VMCCASHLESS01P2 = 4000 + eMsgAudit.TAGINDEX_DB2_202_201,
        LISTVIEW_CDA_VMCCASHLESS02P2 = 4000 + eMsgAudit.TAGINDEX_DB2_204_203,
        LISTVIEW_CDA_CASHLESS2_RECHARGE = 4000 + eMsgAudit.TAGINDEX_DB4_401_402,
        LISTVIEW_CDA_VMCCATTENDANT01 = 4000 + eMsgAudit.TAGINDEX_TA2_202_201,
        LISTVIEW_CDA_VMCCATTENDANT02 = 4000 + eMsgAudit.TAGINDEX_TA2_204_203,
        LISTVIEW_CDA_TESTVEND02 = 4000 + eMsgAudit.TAGINDEX_PA3_301_302,
        LISTVIEW_CDA_TESTVEND04 = 4000 + eMsgAudit.TAGINDEX_PA3_303_304,
        LISTVIEW_CDA_FREEVEND02 = 4000 + eMsgAudit.TAGINDEX_PA4_401_402,
        LISTVIEW_CDA_FREEVEND04 = 4000 + eMsgAudit.TAGINDEX_PA4_403_404,
        LISTVIEW_CDA_CASH02 = 4000 + eMsgAudit.TAGINDEX_PA7_705_706,
        LISTVIEW_CDA_CASH04 = 4000 + eMsgAudit.TAGINDEX_PA7_707_708,
    }
}
