// Client side of SimplePopup: binds to the control's hidden div, shows it floating above the page
// at a given position with given content, and hides it again.
function SimplePopup(id) {
    this.element = document.getElementById(id);
}

SimplePopup.prototype.show = function (x, y, content) {
    this.element.innerHTML = content;
    this.element.style.left = x + 'px';
    this.element.style.top = y + 'px';
    this.element.style.display = 'block';
};

SimplePopup.prototype.hide = function () {
    this.element.style.display = 'none';
};
