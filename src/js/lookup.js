// Type-ahead look-ups of the pages (CallAjax, ShowInsurerCompany) answered by Lookup.ashx, and the selection
// lists that send the chosen items to a page's CallServer. The picked id goes into the field <textbox id>_hidden.
var lookupUrl = (function () {
    var scripts = document.getElementsByTagName('script');
    return scripts[scripts.length - 1].src.replace(/js\/lookup\.js.*$/, 'Lookup.ashx');
})();

function CallAjax(obj, kind, evt, query) {
    lookupShow(obj, 'kind=' + kind + (query ? '&query=' + encodeURIComponent(query) : ''));
}

function ShowInsurerCompany(obj, kind, evt, type) {
    lookupShow(obj, 'kind=' + kind + '&type=' + encodeURIComponent(type));
}

function lookupShow(obj, args) {
    var hidden = document.getElementById(obj.id + '_hidden');
    if (hidden) hidden.value = '';
    var list = document.getElementById(obj.id + '_list');
    if (!list) {
        list = document.createElement('select');
        list.id = obj.id + '_list';
        list.size = 6;
        list.style.position = 'absolute';
        obj.parentNode.insertBefore(list, obj.nextSibling);
        list.onchange = function () {
            var item = list.options[list.selectedIndex];
            obj.value = item.text;
            if (hidden) hidden.value = item.value;
            list.style.display = 'none';
            if (obj.onpicked) obj.onpicked(item.value);
        };
    }
    var xhr = new XMLHttpRequest();
    xhr.open('GET', lookupUrl + '?' + args + '&q=' + encodeURIComponent(obj.value), true);
    xhr.onload = function () {
        list.options.length = 0;
        var lines = xhr.responseText.split('\n');
        for (var i = 0; i < lines.length; i++) {
            var parts = lines[i].split('|');
            if (parts.length == 2) list.options.add(new Option(parts[1], parts[0]));
        }
        list.style.display = list.options.length ? '' : 'none';
    };
    xhr.send();
}

// Selection list: AddToList moves the picked item of a look-up into a list box; SendList hands the list
// to the page's CallServer as "<Kind>~id;name,id;name".
function AddToList(textId, listId) {
    var text = document.getElementById(textId), hidden = document.getElementById(textId + '_hidden');
    if (hidden && hidden.value) {
        document.getElementById(listId).options.add(new Option(text.value, hidden.value));
        text.value = '';
        hidden.value = '';
    }
}

function SendList(kind, listId) {
    var list = document.getElementById(listId), items = [];
    for (var i = 0; i < list.options.length; i++) items.push(list.options[i].value + ';' + list.options[i].text);
    CallServer(kind + '~' + items.join(','), '');
}
