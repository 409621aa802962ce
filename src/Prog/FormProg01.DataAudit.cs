/*
 * Fills or refreshes a tree view with sales and money counters read from an EVA DTS audit file.
 * buildDataAuditSubtree parses the file named by getVMCDataAudit().FileNameDA_EVA into an
 * EvaDtsFile. Only when the parse result is RC_OK does it add rows under root: full and partial
 * sales per payment type with one child per selection, free and test vends, two sales summaries,
 * cash in and out, and cashless recharges. Each row's text comes from
 * buildDataAuditSubtree_formatRiga, and its node comes from buildDataAuditSubtree_addNode, from
 * buildDataAuditSubtree_addNodeL2, or from inline code that either adds the node or finds it by
 * position. With bOnlyUpdateText true, the inline children only get new text, so the tree must
 * already have the shape and order that a build pass produced.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Management;




namespace galneTra.Prog
{
    public partial class FormProg01 : FormWithReturnCode
    {
       /// <summary>
       /// root receives the rows, and bOnlyUpdateText chooses between creating new nodes and
       /// rewriting the text of nodes created earlier. The locals ui32value, ui32valueNum,
       /// ui32valueVal, r and nodeNext are reused section after section, so each section must load
       /// both its count and its value before formatting its row. L3 is not declared in this
       /// method; it belongs to the form and serves as the child position in the inline update
       /// paths.
       /// </summary>
       private void buildDataAuditSubtree(TreeNode root, bool bOnlyUpdateText)
       {
            // Both arrays have three entries and are passed as the first argument of every
            // buildDataAuditSubtree_formatRiga call. Ncol2 is used for rows directly under root
            // and Ncol3 for rows one level deeper. Only the first entry differs between them: 20
            // against 18.
            int[] Ncol2 = { 20, 10, 10 };
            int[] Ncol3 = { 18, 10, 10 };

            // These are first-column labels. The short codes VA1, VA2, VA3, CA2, DA2, DB2 and TA2
            // are shown as written on the summary rows, and TA2 also heads its own sales sections.
            string LITERAL_CASH = "CASH";
            string LITERAL_CASHLESS1 = "CASHLESS #1";
            string LITERAL_CASHLESS2 = "CASHLESS #2";
            string LITERAL_VA1 = "VA1";
            string LITERAL_VA2 = "VA2";
            string LITERAL_VA3 = "VA3";
            string LITERAL_CA2 = "CA2";
            string LITERAL_DA2 = "DA2";
            string LITERAL_DB2 = "DB2";
            string LITERAL_TA2 = "TA2";
            string LITERAL_SALES = "SALES";
            string LITERAL_FREEVEND = "FREE VEND";
            string LITERAL_TESTVEND = "TEST VEND";

            // Header-row texts. In the sales sections, TOTAL or PARTIAL goes in the first column,
            // with Number and Value in the other two. In the cash and cashless sections, TOTAL and
            // PARTIAL move to the second and third columns instead.
            string LITERAL_TOTAL = "TOTAL";
            string LITERAL_PARTIAL = "PARTIAL";
            string LITERAL_NUMBER = "Number";
            string LITERAL_VALUE = "Value";

            // This holds the same text as LITERAL_CASH and is used only as the first column of the
            // cash in/out header. LITERAL_CASHLESS plays the same part for the recharge header.
            string LITERAL_CASH_ = "CASH";
            string LITERAL_CASHLESS = "CASHLESS";

            // Holds the latest top-level row. Selection children and summary lines are hung under
            // it, so each section must assign it before its loop or its inline children run.
            TreeNode nodeNext = null;
            // Running top-level position, passed by reference to every
            // buildDataAuditSubtree_addNode call so each call sees where the previous one left it.
            // It starts at 0 on every call of this method, so top-level rows must be requested in
            // the same order on every call.
            int iNode = 0;
            // A single font is given to every row that this method builds. The inline update
            // branches leave NodeFont as it already is.
            Font myFont = fontFixedSize;
                        
            // Show data in treeview, rows   
            String r;
                        
            // Parsing happens in the constructor. Its outcome is read from EvaDtsFileParseRes on
            // the next line.
            EvaDtsFile det = new EvaDtsFile(getVMCDataAudit().FileNameDA_EVA);
            // Any result other than RC_OK skips the whole block. In that case no row is built or
            // refreshed and root's existing children stay as they were.
            if (det.EvaDtsFileParseRes == (int)deEvaDtsFileParseResult.deEvaDtsFileParseResult_RC_OK)
            {
                // Holds one number at a time. In the total sections, the count is overwritten by
                // the value right after the count's text is taken, so the two strings, not this
                // variable, carry both numbers into formatRiga.
                UInt32 ui32value;

                // Set for each selection to whether that selection's count plus value is above
                // zero. It is passed to buildDataAuditSubtree_addNodeL2 with every child row.
                bool bNodeHasSth = false;

                // One label per selection, indexed by the same zero-based selection number as the
                // audit arrays. Only indices 0 to 63 exist, so NumSelections must not exceed 64;
                // entries from NumSelections up stay null and are not read.
                string[] LITERAL_SELECTION = new string[64];

                // Labels are made only for configured selections. Every loop below calls
                // getVMCDataFile() again, so each one reads NumSelections anew.
                for (int iSel = 0; iSel < getVMCDataFile().VMCGen.NumSelections; iSel++)
                {
                    // Example: iSel = 4 gives "5".PadLeft(2, ' ') = " 5", followed by a space and
                    // TRANSLATE_SELECTION(4). Numbers from 10 to 64 are already two characters
                    // wide and get no padding.
                    LITERAL_SELECTION[iSel] = (iSel + 1).ToString().PadLeft(2, ' ') + " " + TRANSLATE_SELECTION(iSel);
                }

                // Suspends repainting of treeViewProg while the many rows below are added or
                // retitled.
                treeViewProg.BeginUpdate();
                                
                // VEND - Sezioni generali relative a CONTO VENDITE ==============================================================
                //
                // Totale Vendite F: Numero 
                // Totale Vendite F: Valore 
                // Totale Vendite P: Numero 
                // Totale Vendite P: Valore 
                //
                //  Totale Cash F: Numero 
                //  Totale Cash F: Valore 
                //
                //      Selezioni F: Numero
                //      Selezioni F: Valore
                //      Selezioni P: Numero
                //      Selezioni P: Valore
                //
                //  Totale Cashless#1 F: Numero 
                //  Totale Cashless#1 F: Valore 
                //
                //      Selezioni F: Numero
                //      Selezioni F: Valore
                //      Selezioni P: Numero
                //      Selezioni P: Valore
                //
                //  Totale Cashless#2 F: Numero 
                //  Totale Cashless#2 F: Valore 
                //
                //      Selezioni F: Numero
                //      Selezioni F: Valore
                //      Selezioni P: Numero
                //      Selezioni P: Valore
                //
                //  Totale Cash Attendant F: Numero 
                //  Totale Cash Attendant F: Valore 
                //
                //      Selezioni F: Numero
                //      Selezioni F: Valore
                //      Selezioni P: Numero
                //      Selezioni P: Valore
                //

                // Vendite NORMALI e CONTROLLATE ==============================================================================
                //
                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_TOTAL, false, LITERAL_NUMBER, true, LITERAL_VALUE, true);
                // Header row for the full counters, reading TOTAL, Number, Value. Like every
                // header row in this method, it gets no Tag.
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                // The colours are set after buildDataAuditSubtree_addNode returns, so they are
                // applied in both build and update mode. This differs from the inline children
                // further down, which are coloured only when they are created.
                nodeNext.BackColor = Color.Blue;
                nodeNext.ForeColor = Color.White;

                // The count comes before the value: VA102 goes to the Number column and VA101 to
                // the Value column, matching the header above. The same order holds for every
                // count/value pair in the sales sections.
                ui32value = det.VA102_Tot_Vend_F_Num;
                string ui32valueNum = ui32value.ToString();
                ui32value = det.VA101_Tot_Vend_F_Val;
                string ui32valueVal = ui32value.ToString();

                // The VA1 total row uses light green text on blue, which sets it apart from the
                // plain payment-type rows that follow.
                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_VA1, false, ui32valueNum, true, ui32valueVal, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.BackColor = Color.Blue;
                nodeNext.ForeColor = Color.LightGreen;
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_VENDITE01;

                // Cash section, full counters: the count comes from CA202 and the value from
                // CA201.
                ui32value = det.CA202_TotCash_F_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.CA201_TotCash_F_Val;
                ui32valueVal = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_CASH, false, ui32valueNum, true, ui32valueVal, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                // LISTVIEW_CDA_CASH01 is also the tag of the CA2 line in the TOTAL SALES summary
                // further down. Both rows therefore carry the same tag.
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASH01;

                // Adds one child per selection, from 0 to NumSelections - 1. When NumSelections is
                // 0, the cash row gets no children.
                for (byte b = 0; b < getVMCDataFile().VMCGen.NumSelections; b++)
                {
                    // The cash count for selection b is the sum of four PA705 entries, one per
                    // power level: HIGH, MED, LOW and NOPOWER. For example, counts 3, 0, 1 and 0
                    // give 4.
                    ui32value = det.PA705_Sel_Vend_F_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_HIGH, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_Cash] +
                        det.PA705_Sel_Vend_F_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_MED, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_Cash] +
                        det.PA705_Sel_Vend_F_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_LOW, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_Cash] +
                        det.PA705_Sel_Vend_F_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_NOPOWER, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_Cash];
                    ui32valueNum = ui32value.ToString();
                    // The value for the same selection and payment type is summed from PA706 over
                    // the same four power levels and cast to uint. For example, values 150, 0, 50
                    // and 0 give 200.
                    uint ui32valueSum = (uint)(det.PA706_Sel_Vend_F_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_HIGH, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_Cash] +
                        det.PA706_Sel_Vend_F_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_MED, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_Cash] +
                        det.PA706_Sel_Vend_F_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_LOW, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_Cash] +
                        det.PA706_Sel_Vend_F_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_NOPOWER, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_Cash]);
                    ui32valueVal = ui32valueSum.ToString();
                    // Child rows use Ncol3 and the selection label built at the top of the method.
                    r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_SELECTION[b], false, ui32valueNum, true, ui32valueVal, true);

                    // With the example above, 4 + 200 = 204, so the flag is true. A selection with
                    // no sales at any power level sums to 0 and gets false.
                    bNodeHasSth = (ui32value + ui32valueSum) > 0 ? true : false;
                    // b is passed as the child's position under nodeNext.
                    buildDataAuditSubtree_addNodeL2(bOnlyUpdateText, nodeNext, r, myFont, bNodeHasSth, b);

                    // This relies on the child for selection b sitting at index b of
                    // nodeNext.Nodes. That holds because the loop starts at 0 and adds selections
                    // in order. All selection rows in the four full sections share
                    // LISTVIEW_CDA_CASH02.
                    nodeNext.Nodes[b].Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASH02;
                }

                // Cashless #1 section: same steps as cash, with DA202 and DA201 for the totals.
                ui32value = det.DA202_TotCashless_F_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.DA201_TotCashless_F_Val;
                ui32valueVal = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_CASHLESS1, false, ui32valueNum, true, ui32valueVal, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_VMCCASHLESS01P1;

                for (byte b = 0; b < getVMCDataFile().VMCGen.NumSelections; b++)
                {
                    // Only the third index changes from the cash loop: CL1 instead of Cash, still
                    // summed over the four power levels.
                    ui32value = det.PA705_Sel_Vend_F_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_HIGH, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_CL1] +
                        det.PA705_Sel_Vend_F_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_MED, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_CL1] +
                        det.PA705_Sel_Vend_F_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_LOW, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_CL1] +
                        det.PA705_Sel_Vend_F_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_NOPOWER, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_CL1];
                    ui32valueNum = ui32value.ToString();
                    uint ui32valueSum = (uint)(det.PA706_Sel_Vend_F_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_HIGH, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_CL1] +
                        det.PA706_Sel_Vend_F_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_MED, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_CL1] +
                        det.PA706_Sel_Vend_F_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_LOW, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_CL1] +
                        det.PA706_Sel_Vend_F_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_NOPOWER, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_CL1]);
                    ui32valueVal = ui32valueSum.ToString();
                    r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_SELECTION[b], false, ui32valueNum, true, ui32valueVal, true);

                    bNodeHasSth = (ui32value + ui32valueSum) > 0 ? true : false;
                    buildDataAuditSubtree_addNodeL2(bOnlyUpdateText, nodeNext, r, myFont, bNodeHasSth, b);

                    nodeNext.Nodes[b].Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASH02;
                }

                // Cashless #2 section: totals from DB202 and DB201, and the CL2 slice for the
                // selections.
                ui32value = det.DB202_TotCashless_F_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.DB201_TotCashless_F_Val;
                ui32valueVal = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_CASHLESS2, false, ui32valueNum, true, ui32valueVal, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_VMCCASHLESS01P2;

                for (byte b = 0; b < getVMCDataFile().VMCGen.NumSelections; b++)
                {
                    // Per-selection counts and values for cashless #2 read the CL2 slice of PA705
                    // and PA706.
                    ui32value = det.PA705_Sel_Vend_F_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_HIGH, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_CL2] +
                        det.PA705_Sel_Vend_F_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_MED, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_CL2] +
                        det.PA705_Sel_Vend_F_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_LOW, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_CL2] +
                        det.PA705_Sel_Vend_F_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_NOPOWER, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_CL2];
                    ui32valueNum = ui32value.ToString();
                    uint ui32valueSum = (uint)(det.PA706_Sel_Vend_F_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_HIGH, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_CL2] +
                        det.PA706_Sel_Vend_F_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_MED, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_CL2] +
                        det.PA706_Sel_Vend_F_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_LOW, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_CL2] +
                        det.PA706_Sel_Vend_F_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_NOPOWER, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_CL2]);
                    ui32valueVal = ui32valueSum.ToString();
                    r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_SELECTION[b], false, ui32valueNum, true, ui32valueVal, true);

                    bNodeHasSth = (ui32value + ui32valueSum) > 0 ? true : false;
                    buildDataAuditSubtree_addNodeL2(bOnlyUpdateText, nodeNext, r, myFont, bNodeHasSth, b);

                    nodeNext.Nodes[b].Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASH02;
                }

                // The TA2 section is labelled with the literal TA2 and filled from TA202 and
                // TA201. Its selections read the TA slice of the arrays.
                ui32value = det.TA202_TotTA_F_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.TA201_TotTA_F_Val;
                ui32valueVal = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_TA2, false, ui32valueNum, true, ui32valueVal, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_VMCCATTENDANT01;

                for (byte b = 0; b < getVMCDataFile().VMCGen.NumSelections; b++)
                {
                    // Same four-power-level sum as above, using the TA payment type index.
                    ui32value = det.PA705_Sel_Vend_F_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_HIGH, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_TA] +
                        det.PA705_Sel_Vend_F_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_MED, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_TA] +
                        det.PA705_Sel_Vend_F_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_LOW, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_TA] +
                        det.PA705_Sel_Vend_F_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_NOPOWER, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_TA];
                    ui32valueNum = ui32value.ToString();
                    uint ui32valueSum = (uint)(det.PA706_Sel_Vend_F_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_HIGH, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_TA] +
                        det.PA706_Sel_Vend_F_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_MED, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_TA] +
                        det.PA706_Sel_Vend_F_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_LOW, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_TA] +
                        det.PA706_Sel_Vend_F_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_NOPOWER, (int)enumEvaDtsFilePA705_PA706_type.enumEvaDtsFilePA705_PA706_type_TA]);
                    ui32valueVal = ui32valueSum.ToString();
                    r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_SELECTION[b], false, ui32valueNum, true, ui32valueVal, true);

                    bNodeHasSth = (ui32value + ui32valueSum) > 0 ? true : false;
                    buildDataAuditSubtree_addNodeL2(bOnlyUpdateText, nodeNext, r, myFont, bNodeHasSth, b);

                    nodeNext.Nodes[b].Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASH02;
                }

                // Second header row, PARTIAL. It opens the same four payment sections again, this
                // time with the partial counters.
                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_PARTIAL, false, LITERAL_NUMBER, true, LITERAL_VALUE, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.BackColor = Color.Blue;
                nodeNext.ForeColor = Color.White;

                // VA104 is the partial count and VA103 the partial value, shown in the same
                // Number, Value order.
                ui32value = det.VA104_Tot_Vend_P_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.VA103_Tot_Vend_P_Val;
                ui32valueVal = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_VA1, false, ui32valueNum, true, ui32valueVal, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.BackColor = Color.Blue;
                nodeNext.ForeColor = Color.LightGreen;
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_VENDITE01;

                // Partial cash totals come from CA204 and CA203. The tag is CASH03 rather than
                // CASH01, so this row can be told apart from the full cash row even though both
                // carry the same label.
                ui32value = det.CA204_TotCash_P_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.CA203_TotCash_P_Val;
                ui32valueVal = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_CASH, false, ui32valueNum, true, ui32valueVal, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASH03;

                // Partial selection rows read PA707 for counts and PA708 for values, with their
                // own type enum, enumEvaDtsFilePA707_PA708_type, and the same four-power-level sum
                // as the full loops.
                for (byte b = 0; b < getVMCDataFile().VMCGen.NumSelections; b++)
                {
                    ui32value = det.PA707_Sel_Vend_P_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_HIGH, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_Cash] +
                        det.PA707_Sel_Vend_P_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_MED, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_Cash] +
                        det.PA707_Sel_Vend_P_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_LOW, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_Cash] +
                        det.PA707_Sel_Vend_P_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_NOPOWER, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_Cash];
                    ui32valueNum = ui32value.ToString();
                    uint ui32valueSum = (uint)(det.PA708_Sel_Vend_P_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_HIGH, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_Cash] +
                        det.PA708_Sel_Vend_P_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_MED, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_Cash] +
                        det.PA708_Sel_Vend_P_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_LOW, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_Cash] +
                        det.PA708_Sel_Vend_P_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_NOPOWER, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_Cash]);
                    ui32valueVal = ui32valueSum.ToString();
                    r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_SELECTION[b], false, ui32valueNum, true, ui32valueVal, true);
                                        
                    bNodeHasSth = (ui32value + ui32valueSum) > 0 ? true : false;
                    buildDataAuditSubtree_addNodeL2(bOnlyUpdateText, nodeNext, r, myFont, bNodeHasSth, b);

                    // All selection rows in the four partial sections share LISTVIEW_CDA_CASH04.
                    nodeNext.Nodes[b].Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASH04;
                }

                // Partial cashless #1: totals from DA204 and DA203, selections from the CL1 slice
                // of PA707 and PA708.
                ui32value = det.DA204_TotCashless_P_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.DA203_TotCashless_P_Val;
                ui32valueVal = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_CASHLESS1, false, ui32valueNum, true, ui32valueVal, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_VMCCASHLESS02P1;

                for (byte b = 0; b < getVMCDataFile().VMCGen.NumSelections; b++)
                {
                    ui32value = det.PA707_Sel_Vend_P_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_HIGH, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_CL1] +
                        det.PA707_Sel_Vend_P_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_MED, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_CL1] +
                        det.PA707_Sel_Vend_P_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_LOW, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_CL1] +
                        det.PA707_Sel_Vend_P_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_NOPOWER, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_CL1];
                    ui32valueNum = ui32value.ToString();
                    uint ui32valueSum = (uint)(det.PA708_Sel_Vend_P_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_HIGH, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_CL1] +
                        det.PA708_Sel_Vend_P_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_MED, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_CL1] +
                        det.PA708_Sel_Vend_P_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_LOW, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_CL1] +
                        det.PA708_Sel_Vend_P_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_NOPOWER, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_CL1]);
                    ui32valueVal = ui32valueSum.ToString();
                    r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_SELECTION[b], false, ui32valueNum, true, ui32valueVal, true);
                    
                    bNodeHasSth = (ui32value + ui32valueSum) > 0 ? true : false;
                    buildDataAuditSubtree_addNodeL2(bOnlyUpdateText, nodeNext, r, myFont, bNodeHasSth, b);

                    nodeNext.Nodes[b].Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASH04;
                }

                // Partial cashless #2: totals from DB204 and DB203, selections from the CL2 slice.
                ui32value = det.DB204_TotCashless_P_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.DB203_TotCashless_P_Val;
                ui32valueVal = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_CASHLESS2, false, ui32valueNum, true, ui32valueVal, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_VMCCASHLESS02P2;

                for (byte b = 0; b < getVMCDataFile().VMCGen.NumSelections; b++)
                {
                    ui32value = det.PA707_Sel_Vend_P_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_HIGH, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_CL2] +
                        det.PA707_Sel_Vend_P_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_MED, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_CL2] +
                        det.PA707_Sel_Vend_P_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_LOW, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_CL2] +
                        det.PA707_Sel_Vend_P_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_NOPOWER, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_CL2];
                    ui32valueNum = ui32value.ToString();
                    uint ui32valueSum = (uint)(det.PA708_Sel_Vend_P_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_HIGH, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_CL2] +
                        det.PA708_Sel_Vend_P_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_MED, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_CL2] +
                        det.PA708_Sel_Vend_P_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_LOW, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_CL2] +
                        det.PA708_Sel_Vend_P_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_NOPOWER, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_CL2]);
                    ui32valueVal = ui32valueSum.ToString();
                    r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_SELECTION[b], false, ui32valueNum, true, ui32valueVal, true);

                    bNodeHasSth = (ui32value + ui32valueSum) > 0 ? true : false;
                    buildDataAuditSubtree_addNodeL2(bOnlyUpdateText, nodeNext, r, myFont, bNodeHasSth, b);

                    nodeNext.Nodes[b].Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASH04;
                }

                // Partial TA2: totals from TA204 and TA203, selections from the TA slice.
                ui32value = det.TA204_TotTA_P_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.TA203_TotTA_P_Val;
                ui32valueVal = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_TA2, false, ui32valueNum, true, ui32valueVal, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_VMCCATTENDANT02;

                for (byte b = 0; b < getVMCDataFile().VMCGen.NumSelections; b++)
                {
                    ui32value = det.PA707_Sel_Vend_P_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_HIGH, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_TA] +
                        det.PA707_Sel_Vend_P_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_MED, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_TA] +
                        det.PA707_Sel_Vend_P_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_LOW, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_TA] +
                        det.PA707_Sel_Vend_P_Num[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_NOPOWER, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_TA];
                    ui32valueNum = ui32value.ToString();
                    uint ui32valueSum = (uint)(det.PA708_Sel_Vend_P_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_HIGH, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_TA] +
                        det.PA708_Sel_Vend_P_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_MED, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_TA] +
                        det.PA708_Sel_Vend_P_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_LOW, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_TA] +
                        det.PA708_Sel_Vend_P_Val[b, (int)enumEvaDtsFilePowerLevel.enumEvaDtsFilePowerLevel_NOPOWER, (int)enumEvaDtsFilePA707_PA708_type.enumEvaDtsFilePA707_PA708_type_TA]);
                    ui32valueVal = ui32valueSum.ToString();
                    r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_SELECTION[b], false, ui32valueNum, true, ui32valueVal, true);
                
                    bNodeHasSth = (ui32value + ui32valueSum) > 0 ? true : false;
                    buildDataAuditSubtree_addNodeL2(bOnlyUpdateText, nodeNext, r, myFont, bNodeHasSth, b);

                    nodeNext.Nodes[b].Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASH04;
                }

                // Vendite GRATUITE ===========================================================================================
                //
                //          FREEVEND
                //
                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_FREEVEND, false, LITERAL_NUMBER, true, LITERAL_VALUE, true);
                // FREE VEND header. The free vend counters follow, full first and then partial.
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.BackColor = Color.Blue;
                nodeNext.ForeColor = Color.White;

                // Full free vend totals: count from VA302, value from VA301.
                string LITERAL_TOT_FREE_F = "TOTAL Free Vend";
                ui32value = det.VA302_Tot_Free_F_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.VA301_Tot_Free_F_Val;
                ui32valueVal = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_TOT_FREE_F, false, ui32valueNum, true, ui32valueVal, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.BackColor = Color.Blue;
                nodeNext.ForeColor = Color.LightGreen;
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_FREEVEND01;

                for (byte b = 0; b < getVMCDataFile().VMCGen.NumSelections; b++)
                {
                    // The free vend arrays are indexed by selection only, so there is no summing
                    // over power levels or payment types here.
                    ui32value = det.PA401_Sel_Free_F_Num[b];
                    ui32valueNum = ui32value.ToString();
                    uint ui32valueSum = (uint)(det.PA402_Sel_Free_F_Val[b]);
                    ui32valueVal = ui32valueSum.ToString();
                    r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_SELECTION[b], false, ui32valueNum, true, ui32valueVal, true);

                    bNodeHasSth = (ui32value + ui32valueSum) > 0 ? true : false;
                    buildDataAuditSubtree_addNodeL2(bOnlyUpdateText, nodeNext, r, myFont, bNodeHasSth, b);

                    // Selection rows under the full free vend total are tagged FREEVEND02; those
                    // under the partial total are tagged FREEVEND04.
                    nodeNext.Nodes[b].Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_FREEVEND02;
                }

                // Partial free vend totals: count from VA304, value from VA303, row tagged
                // FREEVEND03.
                string LITERAL_TOT_FREE_P = "PARTIAL Free Vend";
                ui32value = det.VA304_Tot_Free_P_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.VA303_Tot_Free_P_Val;
                ui32valueVal = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_TOT_FREE_P, false, ui32valueNum, true, ui32valueVal, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.BackColor = Color.Blue;
                nodeNext.ForeColor = Color.LightGreen;
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_FREEVEND03;

                for (byte b = 0; b < getVMCDataFile().VMCGen.NumSelections; b++)
                {
                    ui32value = det.PA403_Sel_Free_P_Num[b];
                    ui32valueNum = ui32value.ToString();
                    uint ui32valueSum = (uint)(det.PA404_Sel_Free_P_Val[b]);
                    ui32valueVal = ui32valueSum.ToString();
                    r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_SELECTION[b], false, ui32valueNum, true, ui32valueVal, true);

                    bNodeHasSth = (ui32value + ui32valueSum) > 0 ? true : false;
                    buildDataAuditSubtree_addNodeL2(bOnlyUpdateText, nodeNext, r, myFont, bNodeHasSth, b);

                    nodeNext.Nodes[b].Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_FREEVEND04;
                }

                // Vendite di PROVA ============================================================================================
                //
                //          TESTVEND
                // 
                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_TESTVEND, false, LITERAL_NUMBER, true, LITERAL_VALUE, true);
                // TEST VEND header. Full totals come from VA202 and VA201, partial totals from
                // VA204 and VA203, and each total gets one child per selection.
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.BackColor = Color.Blue;
                nodeNext.ForeColor = Color.White;

                string LITERAL_TOT_TEST_F = "TOTAL Test Vend";
                ui32value = det.VA202_Tot_Test_F_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.VA201_Tot_Test_F_Val;
                ui32valueVal = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_TOT_TEST_F, false, ui32valueNum, true, ui32valueVal, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.BackColor = Color.Blue;
                nodeNext.ForeColor = Color.LightGreen;
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_TESTVEND01;

                for (byte b = 0; b < getVMCDataFile().VMCGen.NumSelections; b++)
                {
                    // The test vend arrays PA301 to PA304 are also indexed by selection only.
                    ui32value = det.PA301_Sel_Test_F_Num[b];
                    ui32valueNum = ui32value.ToString();
                    uint ui32valueSum = (uint)(det.PA302_Sel_Test_F_Val[b]);
                    ui32valueVal = ui32valueSum.ToString();
                    r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_SELECTION[b], false, ui32valueNum, true, ui32valueVal, true);

                    bNodeHasSth = (ui32value + ui32valueSum) > 0 ? true : false;
                    buildDataAuditSubtree_addNodeL2(bOnlyUpdateText, nodeNext, r, myFont, bNodeHasSth, b);

                    // Full test vend selection rows are tagged TESTVEND02; the partial ones below
                    // are tagged TESTVEND04.
                    nodeNext.Nodes[b].Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_TESTVEND02;
                }

                string LITERAL_TOT_TEST_P = "PARTIAL Test Vend";
                ui32value = det.VA204_Tot_Test_P_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.VA203_Tot_Test_P_Val;
                ui32valueVal = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_TOT_TEST_P, false, ui32valueNum, true, ui32valueVal, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.BackColor = Color.Blue;
                nodeNext.ForeColor = Color.LightGreen;
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_TESTVEND03;

                for (byte b = 0; b < getVMCDataFile().VMCGen.NumSelections; b++)
                {
                    ui32value = det.PA303_Sel_Test_P_Num[b];
                    ui32valueNum = ui32value.ToString();
                    uint ui32valueSum = (uint)(det.PA304_Sel_Test_P_Val[b]);
                    ui32valueVal = ui32valueSum.ToString();
                    r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_SELECTION[b], false, ui32valueNum, true, ui32valueVal, true);

                    bNodeHasSth = (ui32value + ui32valueSum) > 0 ? true : false;
                    buildDataAuditSubtree_addNodeL2(bOnlyUpdateText, nodeNext, r, myFont, bNodeHasSth, b);

                    nodeNext.Nodes[b].Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_TESTVEND04;
                }

                // VERS ========================================================================================================
                // 
                // Per ogni media di pagamento
                //                
                //              VERSAMENTI
                //
                TreeNode node_value;
                // The summary part starts with a header reading TOTAL SALES, Number, Value, on a
                // dark sea green background.
                string Literal_TOT_XXX_F = "TOTAL " + LITERAL_SALES;
                r = buildDataAuditSubtree_formatRiga(Ncol2, Literal_TOT_XXX_F, false, LITERAL_NUMBER, true, LITERAL_VALUE, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.BackColor = Color.DarkSeaGreen;
                nodeNext.ForeColor = Color.White;

                // VA1
                //                  -> VA2
                //                          -> VA3
                //                              -> CA2
                //                              -> DA2
                //                              -> DB2
                //                              -> TA2
                //                  
                //              VA1
                string LITERAL_VA1__ = LITERAL_VA1;
                // The full VA1 totals are read again for the summary parent. The numbers match the
                // row under the first TOTAL header, but this row carries its own tag, VENDITE21.
                ui32value = det.VA102_Tot_Vend_F_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.VA101_Tot_Vend_F_Val;
                ui32valueVal = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_VA1__, false, ui32valueNum, true, ui32valueVal, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.BackColor = Color.DarkSeaGreen;
                nodeNext.ForeColor = Color.SeaGreen;
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_VENDITE21;
                                                
                //               ...VA2
                // TOT TEST    
                L3 = 0;

                // L3 was just reset to 0. Each inline child in this summary takes the next
                // position in turn: VA2, VA3, CA2, DA2, DB2 and TA2 fill positions 0 to 5. The VA2
                // line shows the full test vend totals, VA202 and VA201.
                ui32value = det.VA202_Tot_Test_F_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.VA201_Tot_Test_F_Val;
                ui32valueVal = ui32value.ToString();
                r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_VA2, false, ui32valueNum, true, ui32valueVal, true);
                // Update mode: the child at position L3 is taken as it stands and only its Text is
                // replaced. The children must therefore already exist in this same order, and the
                // colour and font set when they were built are kept.
                if (bOnlyUpdateText)
                {
                    node_value = nodeNext.Nodes[L3++];
                    node_value.Text = r;
                }
                else
                {
                    // Build mode: TreeNodeCollection.Add(string) creates the child, which then
                    // gets dark sea green text and the shared font.
                    node_value = nodeNext.Nodes.Add(r);
                    node_value.ForeColor = Color.DarkSeaGreen;
                    node_value.NodeFont = myFont;
                }
                // Set outside the branch, so the tag is written in both modes. It matches the tag
                // of the full test vend total row earlier.
                node_value.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_TESTVEND01;

                //               ...VA3
                // TOT FREE
                ui32value = det.VA302_Tot_Free_F_Num;
                // VA3 line: full free vend totals, tagged like the full free vend row above.
                ui32valueNum = ui32value.ToString();
                ui32value = det.VA301_Tot_Free_F_Val;
                ui32valueVal = ui32value.ToString();
                r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_VA3, false, ui32valueNum, true, ui32valueVal, true);
                if (bOnlyUpdateText)
                {
                    node_value = nodeNext.Nodes[L3++];
                    node_value.Text = r;
                }
                else
                {
                    node_value = nodeNext.Nodes.Add(r);
                    node_value.ForeColor = Color.DarkSeaGreen;
                    node_value.NodeFont = myFont;                    
                }
                node_value.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_FREEVEND01;

                //              ...CA2
                // TOT CASH #1
                ui32value = det.CA202_TotCash_F_Num;
                // CA2 line: full cash totals from the same fields and with the same tag as the
                // cash section row.
                ui32valueNum = ui32value.ToString();
                ui32value = det.CA201_TotCash_F_Val;
                ui32valueVal = ui32value.ToString();
                r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_CA2, false, ui32valueNum, true, ui32valueVal, true);
                if (bOnlyUpdateText)
                {
                    node_value = nodeNext.Nodes[L3++];
                    node_value.Text = r;
                }
                else
                {
                    node_value = nodeNext.Nodes.Add(r);
                    node_value.ForeColor = Color.DarkSeaGreen;
                    node_value.NodeFont = myFont;
                }
                node_value.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASH01;

                //              DA2
                ui32value = det.DA202_TotCashless_F_Num;
                // DA2 line: full cashless #1 totals, tagged like the cashless #1 section row.
                ui32valueNum = ui32value.ToString();
                ui32value = det.DA201_TotCashless_F_Val;
                ui32valueVal = ui32value.ToString();
                r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_DA2, false, ui32valueNum, true, ui32valueVal, true);
                if (bOnlyUpdateText)
                {
                    node_value = nodeNext.Nodes[L3++];
                    node_value.Text = r;
                }
                else
                {
                    node_value = nodeNext.Nodes.Add(r);
                    node_value.ForeColor = Color.DarkSeaGreen;
                    node_value.NodeFont = myFont;
                }
                node_value.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_VMCCASHLESS01P1;

                //              DB2
                ui32value = det.DB202_TotCashless_F_Num;
                // DB2 line: full cashless #2 totals, tagged like the cashless #2 section row.
                ui32valueNum = ui32value.ToString();
                ui32value = det.DB201_TotCashless_F_Val;
                ui32valueVal = ui32value.ToString();
                r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_DB2, false, ui32valueNum, true, ui32valueVal, true);
                if (bOnlyUpdateText)
                {
                    node_value = nodeNext.Nodes[L3++];
                    node_value.Text = r;
                }
                else
                {
                    node_value = nodeNext.Nodes.Add(r);
                    node_value.ForeColor = Color.DarkSeaGreen;
                    node_value.NodeFont = myFont;
                }
                node_value.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_VMCCASHLESS01P2;

                //              TA2
                ui32value = det.TA202_TotTA_F_Num;
                // TA2 line: full TA2 totals. This is the sixth child, so L3 ends this group at 6.
                ui32valueNum = ui32value.ToString();
                ui32value = det.TA201_TotTA_F_Val;
                ui32valueVal = ui32value.ToString();
                r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_TA2, false, ui32valueNum, true, ui32valueVal, true);
                if (bOnlyUpdateText)
                {
                    node_value = nodeNext.Nodes[L3++];
                    node_value.Text = r;
                }
                else
                {
                    node_value = nodeNext.Nodes.Add(r);
                    node_value.ForeColor = Color.DarkSeaGreen;
                    node_value.NodeFont = myFont;                    
                }
                node_value.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_VMCCATTENDANT01;

                // VA1
                //                  -> VA2
                //                          -> VA3
                //                              -> CA2
                //                              -> DA2
                //                              -> DB2
                //                              -> TA2
                Literal_TOT_XXX_F = "PARTIAL " + LITERAL_SALES;
                // Second summary, PARTIAL SALES, built the same way from the partial counters.
                r = buildDataAuditSubtree_formatRiga(Ncol2, Literal_TOT_XXX_F, false, LITERAL_NUMBER, true, LITERAL_VALUE, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.BackColor = Color.DarkSeaGreen;
                nodeNext.ForeColor = Color.White;

                //              VA1
                string LITERAL_VA1___ = LITERAL_VA1;
                // Partial VA1 totals, tagged VENDITE22 to tell this row apart from the full
                // summary's VENDITE21.
                ui32value = det.VA104_Tot_Vend_P_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.VA103_Tot_Vend_P_Val;
                ui32valueVal = ui32value.ToString();
                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_VA1___, false, ui32valueNum, true, ui32valueVal, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.BackColor = Color.DarkSeaGreen;
                nodeNext.ForeColor = Color.SeaGreen;
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_VENDITE22;

                //             ...VA2
                // TOT TEST    
                L3 = 0;
                // L3 restarts at 0 because these children hang under the new partial VA1 row.
                // Without the reset, L3 would still be 6 and the update path would look for a
                // seventh child.
                ui32value = det.VA204_Tot_Test_P_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.VA203_Tot_Test_P_Val;
                ui32valueVal = ui32value.ToString();
                r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_VA2, false, ui32valueNum, true, ui32valueVal, true);
                if (bOnlyUpdateText)
                {
                    node_value = nodeNext.Nodes[L3++];
                    node_value.Text = r;
                }
                else
                {
                    node_value = nodeNext.Nodes.Add(r);
                    node_value.ForeColor = Color.DarkSeaGreen;
                    node_value.NodeFont = myFont;
                }
                // Each line in this group takes the tag of the matching partial row earlier:
                // TESTVEND03, FREEVEND03, CASH03, VMCCASHLESS02P1, VMCCASHLESS02P2 and
                // VMCCATTENDANT02.
                node_value.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_TESTVEND03;

                //               ...VA3
                // TOT FREE
                ui32value = det.VA304_Tot_Free_P_Num;
                // VA3 line: partial free vend totals, VA304 and VA303.
                ui32valueNum = ui32value.ToString();
                ui32value = det.VA303_Tot_Free_P_Val;
                ui32valueVal = ui32value.ToString();
                r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_VA3, false, ui32valueNum, true, ui32valueVal, true);
                if (bOnlyUpdateText)
                {
                    node_value = nodeNext.Nodes[L3++];
                    node_value.Text = r;
                }
                else
                {
                    node_value = nodeNext.Nodes.Add(r);
                    node_value.ForeColor = Color.DarkSeaGreen;
                    node_value.NodeFont = myFont;                    
                }
                node_value.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_FREEVEND03;

                //              ...CA2
                // TOT CASH #1
                ui32value = det.CA204_TotCash_P_Num;
                // CA2, DA2, DB2 and TA2 lines: the partial totals, read from the same fields as
                // the partial section rows above.
                ui32valueNum = ui32value.ToString();
                ui32value = det.CA203_TotCash_P_Val;
                ui32valueVal = ui32value.ToString();
                r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_CA2, false, ui32valueNum, true, ui32valueVal, true);
                if (bOnlyUpdateText)
                {
                    node_value = nodeNext.Nodes[L3++];
                    node_value.Text = r;
                }
                else
                {
                    node_value = nodeNext.Nodes.Add(r);
                    node_value.ForeColor = Color.DarkSeaGreen;
                    node_value.NodeFont = myFont;
                }
                node_value.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASH03;

                //              DA2
                ui32value = det.DA204_TotCashless_P_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.DA203_TotCashless_P_Val;
                ui32valueVal = ui32value.ToString();
                r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_DA2, false, ui32valueNum, true, ui32valueVal, true);
                if (bOnlyUpdateText)
                {
                    node_value = nodeNext.Nodes[L3++];
                    node_value.Text = r;
                }
                else
                {
                    node_value = nodeNext.Nodes.Add(r);
                    node_value.ForeColor = Color.DarkSeaGreen;
                    node_value.NodeFont = myFont;
                }
                node_value.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_VMCCASHLESS02P1;

                //              DB2
                ui32value = det.DB204_TotCashless_P_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.DB203_TotCashless_P_Val;
                ui32valueVal = ui32value.ToString();
                r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_DB2, false, ui32valueNum, true, ui32valueVal, true);
                if (bOnlyUpdateText)
                {
                    node_value = nodeNext.Nodes[L3++];
                    node_value.Text = r;
                }
                else
                {
                    node_value = nodeNext.Nodes.Add(r);
                    node_value.ForeColor = Color.DarkSeaGreen;
                    node_value.NodeFont = myFont;
                }
                node_value.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_VMCCASHLESS02P2;

                //              TA2
                ui32value = det.TA204_TotTA_P_Num;
                ui32valueNum = ui32value.ToString();
                ui32value = det.TA203_TotTA_P_Val;
                ui32valueVal = ui32value.ToString();
                r = buildDataAuditSubtree_formatRiga(Ncol3, LITERAL_TA2, false, ui32valueNum, true, ui32valueVal, true);
                if (bOnlyUpdateText)
                {
                    node_value = nodeNext.Nodes[L3++];
                    node_value.Text = r;
                }
                else
                {
                    node_value = nodeNext.Nodes.Add(r);
                    node_value.ForeColor = Color.DarkSeaGreen;
                    node_value.NodeFont = myFont;
                }
                node_value.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_VMCCATTENDANT02;

                // CASH IN /OUT:
                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_CASH_, false, LITERAL_TOTAL, true, LITERAL_PARTIAL, true);
                // Cash movement header. Its second and third columns read TOTAL and PARTIAL,
                // because each row below shows a full amount and a partial amount rather than a
                // count and a value.
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.BackColor = Color.SeaGreen;
                nodeNext.ForeColor = Color.White;

                // CASH> row: CA305 goes to the TOTAL column and CA301 to the PARTIAL column.
                ui32value = det.CA305_TotCashIn_F;
                string TotTot = ui32value.ToString();
                ui32value = det.CA301_TotCashIn_P;
                string TotPart = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, "CASH>", false, TotTot, true, TotPart, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.BackColor = Color.SeaGreen;
                nodeNext.ForeColor = Color.LightGreen;
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASH_IO;


                //              IN TUBES
                L3 = 0;
                // L3 was reset to 0 for the three children of CASH>: in tubes (CA307 full, CA303
                // partial), in cashbox (CA306, CA302) and in banknotes (CA308, CA304), in that
                // order.
                ui32value = det.CA307_TotCashIn_ToTubes_F;
                string LITERAL_TOT_IN_TUBES_F = ui32value.ToString();
                ui32value = det.CA303_TotCashIn_ToTubes_P;
                string LITERAL_TOT_IN_TUBES_P = ui32value.ToString();

                // The child labels are passed as literals here, and the children use sea green
                // text instead of the summaries' dark sea green.
                r = buildDataAuditSubtree_formatRiga(Ncol3, "in Tubes", false, LITERAL_TOT_IN_TUBES_F, true, LITERAL_TOT_IN_TUBES_P, true);
                if (bOnlyUpdateText)
                {
                    node_value = nodeNext.Nodes[L3++];
                    node_value.Text = r;
                }
                else
                {
                    node_value = nodeNext.Nodes.Add(r);
                    node_value.ForeColor = Color.SeaGreen;
                    node_value.NodeFont = myFont;
                }
                node_value.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASH_IO_2T;

                //              IN CASHBOX
                ui32value = det.CA306_TotCashIn_ToCashbox_F;
                // Second child of CASH>, at position 1 in update mode.
                string LITERAL_TOT_IN_CASHBOX_F = ui32value.ToString();
                ui32value = det.CA302_TotCashIn_ToCashbox_P;
                string LITERAL_TOT_IN_CASHBOX_P = ui32value.ToString();
                r = buildDataAuditSubtree_formatRiga(Ncol3, "in CashBox", false, LITERAL_TOT_IN_CASHBOX_F, true, LITERAL_TOT_IN_CASHBOX_P, true);
                if (bOnlyUpdateText)
                {
                    node_value = nodeNext.Nodes[L3++];
                    node_value.Text = r;
                }
                else
                {
                    node_value = nodeNext.Nodes.Add(r);
                    node_value.ForeColor = Color.SeaGreen;
                    node_value.NodeFont = myFont;
                }
                node_value.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASH_IO_2C;

                //              IN BANKNOTES
                ui32value = det.CA308_TotCashIn_Bill_F;
                // Third child of CASH>, at position 2 in update mode.
                string LITERAL_TOT_IN_BILL_F = ui32value.ToString();
                ui32value = det.CA304_TotCashIn_Bill_P;
                string LITERAL_TOT_IN_BILL_P = ui32value.ToString();
                r = buildDataAuditSubtree_formatRiga(Ncol3, "in Banknotes", false, LITERAL_TOT_IN_BILL_F, true, LITERAL_TOT_IN_BILL_P, true);
                if (bOnlyUpdateText)
                {
                    node_value = nodeNext.Nodes[L3++];
                    node_value.Text = r;
                }
                else
                {
                    node_value = nodeNext.Nodes.Add(r);
                    node_value.ForeColor = Color.SeaGreen;
                    node_value.NodeFont = myFont;
                }
                node_value.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASH_IO_BI;
                
                // <CASH
                ui32value = det.CA403_TotCashOut_F;
                // <CASH row: CA403 in the TOTAL column, CA401 in PARTIAL. This row and the manual
                // one below set only ForeColor, not BackColor.
                TotTot = ui32value.ToString();
                ui32value = det.CA401_TotCashOut_P;
                TotPart = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, "<CASH", false, TotTot, true, TotPart, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.ForeColor = Color.SeaGreen;
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASH_OUT_AUTOM;

                //      Cash out manually
                ui32value = det.CA404_TotCashOutMan_F;
                // Manual cash out row: CA404 in the TOTAL column, CA402 in PARTIAL.
                TotTot = ui32value.ToString();
                ui32value = det.CA402_TotCashOutMan_P;
                TotPart = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, "CASH out manually", false, TotTot, true, TotPart, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.ForeColor = Color.SeaGreen;
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASH_OUT_MANUAL;

                // CASHLESS:
                r = buildDataAuditSubtree_formatRiga(Ncol2, LITERAL_CASHLESS, false, LITERAL_TOTAL, true, LITERAL_PARTIAL, true);
                // Cashless header with TOTAL and PARTIAL columns, followed by one recharge row for
                // each cashless device.
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.BackColor = Color.SeaGreen;
                nodeNext.ForeColor = Color.White;

                //      CASHLESS#1
                ui32value = det.DA401_TotCashlessCharged_F_Val;
                // Cashless #1 recharge row: DA401 in the TOTAL column and DA402 in PARTIAL. Both
                // are value fields, so there is no count column here.
                TotTot = ui32value.ToString();
                ui32value = det.DA402_TotCashlessCharged_P_Val;
                TotPart = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, "CASHLESS#1 recharge", false, TotTot, true, TotPart, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.ForeColor = Color.SeaGreen;
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASHLESS1_RECHARGE;

                //      CASHLESS#2
                ui32value = det.DB401_TotCashlessCharged_F_Val;
                // Cashless #2 recharge row: DB401 in the TOTAL column and DB402 in PARTIAL.
                TotTot = ui32value.ToString();
                ui32value = det.DB402_TotCashlessCharged_P_Val;
                TotPart = ui32value.ToString();

                r = buildDataAuditSubtree_formatRiga(Ncol2, "CASHLESS#2 recharge", false, TotTot, true, TotPart, true);
                nodeNext = buildDataAuditSubtree_addNode(bOnlyUpdateText, root, ref iNode, r, myFont);
                nodeNext.ForeColor = Color.SeaGreen;
                nodeNext.Tag = VMC_PRINT_TAGnum.LISTVIEW_CDA_CASHLESS2_RECHARGE;

                // Pairs with the BeginUpdate call made before the first row, letting treeViewProg
                // repaint with all rows in place.
                treeViewProg.EndUpdate();
            }
                                    
            treeViewProg.EndUpdate();
            return;
       }
    }
}
