// f_showcalendar(textBoxId, buttonId): asks for a date and writes it into the text box.
function f_showcalendar(textBoxId, buttonId) {
    var box = document.getElementById(textBoxId);
    var value = window.prompt('Datum (d.M.rrrr):', box.value);
    if (value !== null) box.value = value;
    return false;
}
