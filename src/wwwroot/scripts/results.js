// The results page as a standalone HTML document for the PDF: the data-no-print parts left out and
// the print-only footer shown.
export function getHTMLForPrint(element) {
    const copy = element.cloneNode(true);
    copy.querySelectorAll("[data-no-print]").forEach(e => e.remove());
    copy.querySelectorAll(".rs-results-footer-print-only").forEach(e => e.style.display = "block");
    const styles = Array.from(document.querySelectorAll("link[rel=stylesheet]"))
        .map(link => `<link rel="stylesheet" href="${link.href}">`).join("");
    return `<!DOCTYPE html><html><head><meta charset="utf-8">${styles}</head><body>${copy.outerHTML}</body></html>`;
}
