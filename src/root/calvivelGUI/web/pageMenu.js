// Plain GUI of the user screen: settings and the functions the program calls (Form38 Document.InvokeScript).
// The program rewrites the "Name = number;" settings below (Globals.setGUIParameter, fixGUICheNonVannoInPaginaConferma).
var ConfGestPayment = 1;
var VisualMainPage = 0;
var PageMenuTimeout = 30;
var SugarLevelDef = 0;

function showText(id, text, visible) {
	var e = document.getElementById(id);
	if (e) {
		e.innerHTML = text;
		e.style.display = visible ? "" : "none";
	}
}
function calvivel_CreditUpdate(credit) { showText("credit", "Credit: " + credit, true); }
function calvivel_BestSellerUpdate(sel) { showText("bestSeller", "Best seller: " + sel, true); }
function calvivel_SugarBarChange(level) {
	var links = document.getElementsByTagName("a");
	for (var i = 0; i < links.length; i++)
		links[i].href = links[i].href.replace(/Sugar=[-+0-9]*/, "Sugar=" + level);
}
function UserMessageHandler_bigMsg(visible, text) { showText("bigMsg", text, visible == "1"); }
function UserMessageHandler_noRest(visible, text) { showText("noRest", text, visible == "1"); }
